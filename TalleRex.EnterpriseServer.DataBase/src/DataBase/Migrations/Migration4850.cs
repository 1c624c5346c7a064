/*
 * Adds a nullable ActualCloudUpdateMode column to DeviceInfo and redefines the DeviceFull view to
 * return it alongside the device, current-user and DeviceInfo fields. The column is added only
 * when missing, but the view is altered on every run. Down cannot revert either change.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4850, "#14951: Add DeviceInfo.ActualCloudUpdateMode (agent-reported actual WU management source) + DeviceFull view")]
    public class Migration4850 : Migration
    {
        public override void Up()
        {
            // The GO after ALTER TABLE puts ALTER VIEW first in its own batch, as SQL Server
            // requires, and lets the view compile against the new column. DU keeps, for each
            // device, the user rows with the latest LastHeartbeat. It joins them only when that
            // time is at or after the device's own LastHeartbeat; otherwise the user columns are
            // NULL. Devices with neither DeviceInfo.Info nor such a user are dropped.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'ActualCloudUpdateMode')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD ActualCloudUpdateMode INT NULL;
END
GO

ALTER VIEW [dbo].[DeviceFull]
AS
SELECT
	D.*,
	DU.ID as DeviceUserId,
	DU.Name as DeviceUser,
	DU.AccountID as CurrentUserId,
	CurrentUser = EA.DisplayName,
	UserItemID = EA.ItemID,
	DI.AgentVersion,
	DI.LowestDiskFreeSpace,
	DI.IsFirewallOptimal,
	DI.IsAntivirusOptimal,
	DI.IsOperationSystemMeetSla,
	DI.CriticalUpdatesEarliestDate,
	DI.HasOptionalUpdate,
	DI.HasFailedUpdates,
	DI.HasWuHealthError,
	DI.RebootPending,
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId,
	DI.DexBand,
	DI.DexScoreOverall,
	DI.DexReasons,
	DI.DateOfLastWindowsUpdate,
	DI.ActualCloudUpdateMode
FROM Device D WITH (NOLOCK)
JOIN DeviceInfo DI WITH(NOLOCK) ON DI.Id = D.ID
JOIN ServiceItems SI ON SI.ItemID = D.ItemID
LEFT JOIN
(SELECT DU.*
	FROM DeviceUsers DU  WITH (NOLOCK)
	JOIN (SELECT DU.DeviceId, MAX(DU.LastHeartbeat) as LastHeartbeat
	FROM DeviceUsers DU WITH (NOLOCK)
	GROUP BY DeviceId) DUG
	ON DUG.DeviceId = DU.DeviceId AND DUG.LastHeartbeat = DU.LastHeartbeat
) DU ON D.ID = DU.DeviceId AND DU.LastHeartbeat >= D.LastHeartbeat
LEFT JOIN ExchangeAccounts EA  WITH(NOLOCK) on EA.AccountID = DU.AccountID
WHERE DI.Info IS NOT NULL OR DU.ID IS NOT NULL
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
