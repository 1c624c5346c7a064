/*
 * Adds two nullable DeviceInfo columns, an INT transition status and an NVARCHAR(1000) transition
 * error, and redefines the DeviceFull view to expose them. Up adds each column only when
 * sys.columns lacks it, then alters the view; the columns must exist before the view can name
 * them. Down works in the opposite order. It first alters the view back to the list without the
 * two columns, then drops them. This order keeps the view from naming a column that no longer
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4986, "#14971: Add DeviceInfo.CloudUpdateTransitionStatus/CloudUpdateTransitionError + DeviceFull view")]
    public class Migration4986 : Migration
    {
        /// <summary>
        /// GO splits the script into batches, which ALTER VIEW needs because it must be the first
        /// statement of its batch.
        /// </summary>
        public override void Up()
        {
            // DeviceFull joins each Device to its DeviceInfo and ServiceItems rows. It adds the
            // DeviceUsers row with that device's greatest LastHeartbeat, kept only when that
            // heartbeat is at least the device's own LastHeartbeat, and the matching
            // ExchangeAccounts row supplies the display name. Rows appear only when DI.Info is set
            // or such a user matched. If two user rows of one device share the maximum heartbeat,
            // both join and the device appears twice.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'CloudUpdateTransitionStatus')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD CloudUpdateTransitionStatus INT NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'CloudUpdateTransitionError')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD CloudUpdateTransitionError NVARCHAR(1000) NULL;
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
            // The view text is the same select as in Up without the two transition columns. The
            // drops follow and are guarded by IF EXISTS, so Down still runs when a column is
            // already gone.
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

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'CloudUpdateTransitionError')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] DROP COLUMN CloudUpdateTransitionError;
END
GO

IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'CloudUpdateTransitionStatus')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] DROP COLUMN CloudUpdateTransitionStatus;
END
GO
");
        }
    }
}
