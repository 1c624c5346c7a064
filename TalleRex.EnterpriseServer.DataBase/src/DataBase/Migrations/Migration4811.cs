/*
 * Adds a nullable DateOfLastWindowsUpdate column to DeviceInfo when it is missing and redefines
 * the DeviceFull view so each device row carries that column.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4811, "Denormalize DateOfLastWindowsUpdate into DeviceInfo for fast Windows Update Dashboard aggregates")]
public class Migration4811: Migration
{
	public override void Up()
	{
		// The column add must finish in its own batch before ALTER VIEW, which also has to start a
		// batch, can reference it. The view lists only devices with both a DeviceInfo and a
		// ServiceItems row. It attaches the DeviceUsers row with the latest heartbeat only if that
		// heartbeat is no older than the device's, and keeps a device when Info is set or such a
		// user matched.
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'DateOfLastWindowsUpdate')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD DateOfLastWindowsUpdate DATETIME NULL;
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
	DI.DateOfLastWindowsUpdate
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
	}
}
