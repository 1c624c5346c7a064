/*
 * Keeps only the ExchangeDeletedAccounts row with the latest DeletedOn for each AccountID. With
 * three rows for one account, the two older ones are deleted; when DeletedOn values tie, which row
 * survives is arbitrary.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2111, "DeletedUsers remove duplicates")]
    public class Migration2111 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
WITH CTE AS (
	SELECT *, ROW_NUMBER() 
	OVER (PARTITION BY [AccountID] ORDER BY [DeletedOn] DESC) AS RN
	FROM [ExchangeDeletedAccounts]
)
DELETE FROM CTE WHERE RN <> 1
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
