/*
 * Adds two bit flags, each defaulting to 0, to DeviceInfo when they are missing, then rebuilds the
 * DeviceFull view so it returns them along with the other DeviceInfo columns.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Adds HasFailedUpdates and HasWuHealthError columns to DeviceInfo,
    /// and updates the DeviceFull view to expose all SLA filter columns.
    /// </summary>
    [Migration(4684, "Add HasFailedUpdates and HasWuHealthError columns to DeviceInfo for SLA filter alignment")]
    public class Migration4684 : Migration
    {
        /// <summary>
        /// The GO lines split the script into batches, and this order matters for two reasons. Each
        /// new column must exist before the view refers to it, and ALTER VIEW must be the first
        /// statement of its batch. The view pairs each device with the user row that has the
        /// highest LastHeartbeat, but only when that heartbeat is not older than the device's. For
        /// example, a device at 10:00 whose latest user is at 9:55 gets no user, and the row is
        /// dropped unless DI.Info is set. Users tied on that heartbeat each give a separate row.
        /// </summary>
        public override void Up()
        {
            // Add new columns to DeviceInfo if they don't exist
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'HasFailedUpdates')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD HasFailedUpdates BIT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'HasWuHealthError')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD HasWuHealthError BIT NOT NULL DEFAULT(0);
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
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId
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
