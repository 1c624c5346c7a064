/*
 * Drops and recreates two views that read with NOLOCK, so their rows may include uncommitted
 * changes. DeviceFull joins each device to its DeviceInfo columns, to the device user with the
 * latest heartbeat and to that user's ExchangeAccounts display name and ItemID. DeviceInfoNoLock
 * exposes DeviceInfo unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4236, "#1880: Devices table refactoring - 4")]
    public class Migration4236 : Migration
    {
        public override void Up()
        {
            // The DUG subquery finds each device's greatest user LastHeartbeat, so two users tied
            // at that time both pass through. The inner join to DeviceInfo drops devices that have
            // no DeviceInfo row, and the WHERE keeps only rows that have Info or a matched user.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'DeviceFull')
	DROP VIEW DeviceFull;
GO
CREATE VIEW dbo.DeviceFull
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
) DU ON D.ID = DU.ID AND DU.LastHeartbeat >= D.LastHeartbeat
LEFT JOIN ExchangeAccounts EA  WITH(NOLOCK) on EA.AccountID = DU.AccountID
WHERE DI.Info IS NOT NULL OR DU.ID IS NOT NULL
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'DeviceInfoNoLock')
	DROP VIEW DeviceInfoNoLock;
GO
CREATE VIEW dbo.DeviceInfoNoLock
AS
SELECT 	*
FROM DeviceInfo DI WITH(NOLOCK)
GO
");
        }

        public override void Down()
        {
        }
    }
}
