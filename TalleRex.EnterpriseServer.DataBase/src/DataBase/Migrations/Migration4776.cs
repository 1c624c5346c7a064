/*
 * Adds a RebootPending flag to DeviceInfo and redefines the DeviceFull view so the flag appears
 * next to the other DeviceInfo health columns. The column add is guarded, so a rerun skips it, but
 * the view is replaced on every run.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4776, "Add RebootPending column to DeviceInfo for the Pending Reboot device filter")]
	public class Migration4776 : Migration
	{
		public override void Up()
		{
			// The DEFAULT(0) is needed with NOT NULL so existing DeviceInfo rows get 0. ALTER VIEW
			// must start its own batch, hence the GO before it. The view attaches the DeviceUsers
			// row with the latest heartbeat, but only when that heartbeat is not older than the
			// device's own.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'RebootPending')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD RebootPending BIT NOT NULL DEFAULT(0);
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
			// Rollback is not supported, so this migration only runs forward.
			throw new System.NotSupportedException();
		}
	}
}
