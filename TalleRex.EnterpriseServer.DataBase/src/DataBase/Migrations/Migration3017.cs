/*
 * Replaces GetOrganizationStatistics through a FluentMigrator migration numbered 3017. The
 * procedure returns one row of counts for the organization given by @ItemID, and each column is
 * its own scalar subquery over accounts, domains, devices, synced directory users or sender-based
 * routing domains.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3017, "Active Users form counters")]
    public class Migration3017 : Migration
    {
        public override void Up()
        {
            // CreatedDevices skips rows flagged Deleted, and the device reads use NOLOCK, so
            // counts may include uncommitted changes. CreatedSbrDomains reaches the item through
            // ExchangeOrganizationDomains, matching on DomainId.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetOrganizationStatistics]
(
	@ItemID int
)
AS
SELECT
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType in (7,1,6,5,10,15) AND ItemID = @ItemID) AS CreatedUsers,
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
");
        }

        public override void Down()
        {
        }
    }
}
