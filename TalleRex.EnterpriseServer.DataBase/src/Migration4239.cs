/*
 * Redefines the DeviceFull view to join each device with its DeviceInfo columns, its most recently
 * heard device user, and that user's Exchange account name and item.
 */
using FluentMigrator;

[Migration(4239, "#1880: Devices table refactoring - 2")]
public class Migration4239 : Migration
{
    public override void Up()
    {
        // Per device, DU keeps the user rows at the highest LastHeartbeat, so a tie gives one view
        // row per user. A user is attached only when that heartbeat is not older than the
        // device's: a user at 10:00 against a device at 10:05 leaves the user columns NULL. Rows
        // need Info or a user to remain.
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
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId
FROM Device D WITH (NOLOCK)
JOIN DeviceInfo DI WITH(NOLOCK) ON DI.Id = D.ID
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
        throw new System.NotImplementedException();
    }
}
