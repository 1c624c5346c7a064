/*
 * Redefines the GetOrganizationStatistics stored procedure so that its CreatedUsers count includes
 * rows with AccountType 21.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so 4933 places this one among
    /// the others.
    /// </summary>
    [Migration(4933L, "#16206: GetOrganizationStatistics - CreatedUsers counts OnlineMailbox (21)")]
    public class Migration4933 : Migration
    {
        public override void Up()
        {
            // Returns one row of scalar subquery counts for @ItemID; remote users count only with
            // a mapped account id above zero (null treated as 0).
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetOrganizationStatistics]
(
	@ItemID int
)
AS
SELECT
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType in (7,21,1,6,5,10,15) AND ItemID = @ItemID) AS CreatedUsers,
	(SELECT COUNT(*) FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID) AS CreatedDomains,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 8 OR AccountType = 9)  AND ItemID = @ItemID) AS CreatedGroups,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 11 AND ItemID = @ItemID) AS DeletedUsers,
	(SELECT COUNT(*) FROM Device D WHERE D.Deleted=0 AND D.ItemID = @ItemID) AS CreatedDevices,
	(SELECT COUNT(ru.ID) FROM RemoteAdUsers AS ru
		INNER JOIN Device d ON d.ID = ru.DeviceId AND d.ItemID = @ItemID
		WHERE isnull(ru.MappedAccountId, 0) > 0) AS CreatedAdSyncUsers,
	(SELECT COUNT(sbr.ID) FROM [SenderBasedRoutingDomains] AS sbr
		INNER JOIN ExchangeOrganizationDomains ed ON ed.DomainID = sbr.DomainId AND ed.ItemID = @ItemID) AS CreatedSbrDomains
RETURN
GO
");
        }

        /// <summary>
        /// No SQL runs here, so rolling back leaves the procedure as Up defined it.
        /// </summary>
        public override void Down()
        {
        }
    }
}
