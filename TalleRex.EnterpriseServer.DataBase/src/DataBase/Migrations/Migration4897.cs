/*
 * Adds a nullable DexRollupIssue tinyint to DeviceInfo and redefines DeviceFull to expose it,
 * keeping every column from the previous definition, including TopIssueFactor.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4897, "Add DeviceInfo.DexRollupIssue (latest rollup attempt outcome) + DeviceFull view")]
    public class Migration4897 : Migration
    {
        public override void Up()
        {
            // ALTER VIEW replaces the whole definition, so any column left out of this list
            // disappears from DeviceFull for every reader, and the next redefinition must carry
            // all of these forward. The GO before it is needed because SQL Server requires a view
            // definition to start its own batch. Down makes no change, so a rollback leaves both
            // the column and this view definition in place.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'DexRollupIssue')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD DexRollupIssue TINYINT NULL;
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
	DI.TopIssueFactor,
	DI.DexRollupIssue,
	DI.DateOfLastWindowsUpdate,
	DI.ActualCloudUpdateMode,
	DI.ConnectionType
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
}
