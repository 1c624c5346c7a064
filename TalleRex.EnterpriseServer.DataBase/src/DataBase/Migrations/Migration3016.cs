/*
 * Replaces two stored procedures through a FluentMigrator migration numbered 3016.
 * GetOrganizationStatistics returns a single row of counts of users, domains, groups, deleted
 * users, devices, synced directory users and sender-based routing domains, most of them filtered
 * by @ItemID. GetOrganizationO365UsersCount writes a count of accounts to an output parameter.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3016, "Active Users form counters")]
    public class Migration3016: Migration
    {
        public override void Up()
        {
            // GO splits the two ALTER statements into separate batches, because SQL Server
            // requires each ALTER PROCEDURE to start its own batch. CreatedAdSyncUsers counts only
            // RemoteAdUsers rows whose MappedAccountId is above zero, with null treated as zero.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetOrganizationStatistics]
(
	@ItemID int
)
AS
SELECT
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType in (7,1,6,5,10,15)) AS CreatedUsers,
	(SELECT COUNT(*) FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID) AS CreatedDomains,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 8 OR AccountType = 9)  AND ItemID = @ItemID) AS CreatedGroups,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 11 AND ItemID = @ItemID) AS DeletedUsers,
	(SELECT COUNT(*) FROM Device D with (NOLOCK) WHERE D.Deleted=0 AND D.ItemID = @ItemID) AS CreatedDevices,
	(SELECT COUNT(ru.ID) FROM RemoteAdUsers AS ru
		INNER JOIN Device d with (NOLOCK) ON d.ID = ru.DeviceId AND d.ItemID = @ItemID
		WHERE isnull(ru.MappedAccountId, 0) > 0) AS CreatedAdSyncUsers,
	(SELECT COUNT(sbr.ID) FROM [SenderBasedRoutingDomains] AS sbr
		INNER JOIN ExchangeOrganizationDomains ed ON ed.DomainID = sbr.DomainId AND ed.ItemID = @ItemID) AS CreatedSbrDomains
RETURN
GO

ALTER PROCEDURE [dbo].[GetOrganizationO365UsersCount]
(
	@ItemID INT,
	@TotalNumber int OUTPUT
)
AS
SELECT
  @TotalNumber = Count([AccountID])
  FROM [dbo].[ExchangeAccounts] WHERE [ItemID]  = @ItemID AND IsO365Account = 1 AND AccountType in (7,1,6,5,10,15)
RETURN
GO
");
        }

        public override void Down()
        {
        }
    }
}
