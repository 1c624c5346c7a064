/*
 * Up adds the nullable TopIssueText column to DeviceInfo when sys.columns lacks it, then restates
 * DeviceFull in full with DI.TopIssueText after DI.TopIssueFactor. Down restates the view without
 * the column and then drops it. In neither direction is the view left naming a column that does
 * not exist. ALTER VIEW checks its column names when it runs, so in Up the column is added in an
 * earlier batch than the view change, and in Down the view changes before the drop.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// DeviceInfo gets a TopIssueText column with the readable top
    /// issue, and the DeviceFull view returns it.
    /// </summary>
    [Migration(5033, "#15401: Add DeviceInfo.TopIssueText (readable top issue) + DeviceFull view")]
    public class Migration5033 : Migration
    {
        public override void Up()
        {
            // For each device, the subquery takes the DeviceUsers row whose LastHeartbeat is that
            // device's maximum. It keeps that row only if the heartbeat is not older than
            // Device.LastHeartbeat; otherwise the user columns come back NULL. If two rows share
            // the maximum heartbeat, both join. The inner JOIN to ServiceItems drops devices that
            // have no service item, and the WHERE keeps a device only when DeviceInfo.Info is set
            // or a user matched.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'TopIssueText')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD TopIssueText NVARCHAR(500) NULL;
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
	DI.TopIssueText,
	DI.DexRollupIssue,
	DI.DateOfLastWindowsUpdate,
	DI.ActualCloudUpdateMode,
	DI.CloudUpdateTransitionStatus,
	DI.CloudUpdateTransitionError,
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
            Execute.Sql(@"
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
	DI.CloudUpdateTransitionStatus,
	DI.CloudUpdateTransitionError,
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

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'TopIssueText')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] DROP COLUMN TopIssueText;
END
GO
");
        }
    }
}
