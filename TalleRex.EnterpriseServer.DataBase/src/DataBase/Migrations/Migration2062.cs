/*
 * Adds a nullable bit column DataAfterCollecting to both AzureConsumedReportCache and
 * AzureConsumedReportByResourcesCache.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{

    [Migration(2062, "Changing in Azure Charts caching")]
    public class Migration2062 : Migration
    {
        public override void Up()
        {
            // Each ALTER runs only when information_schema.columns lacks the column for that
            // table, so a rerun changes nothing. Existing rows get NULL because no default is
            // given.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'AzureConsumedReportCache' AND COLUMN_NAME='DataAfterCollecting')
	ALTER TABLE AzureConsumedReportCache ADD DataAfterCollecting bit NULL
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'AzureConsumedReportByResourcesCache' AND COLUMN_NAME='DataAfterCollecting')
	ALTER TABLE AzureConsumedReportByResourcesCache ADD DataAfterCollecting bit NULL
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
