/*
 * Adds a nullable TopIssueFactor smallint to DeviceInfo and redefines the DeviceFull view to
 * expose it, together with the device columns, the latest device user and that user's account
 * name.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4894, "#15401: Add DeviceInfo.TopIssueFactor (worst DexReason bit) + DeviceFull view")]
    public class Migration4894 : Migration
    {
        public override void Up()
        {
            // The GO before ALTER VIEW is needed because SQL Server requires a view definition to
            // start its own batch. The user subquery keeps, for each device, the DeviceUsers rows
            // at the highest LastHeartbeat, and joins them only when that heartbeat is not older
            // than the device's. Two users sharing that heartbeat produce two view rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'TopIssueFactor')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD TopIssueFactor SMALLINT NULL;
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
