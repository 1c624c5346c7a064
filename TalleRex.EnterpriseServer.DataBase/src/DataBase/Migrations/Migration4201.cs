/*
 * Sets UseLegacyServerByDefault to 0 on every Providers row named MicrosoftOnlineServices; a rerun
 * changes nothing further, and without a matching row nothing changes.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4201, "#11663: Fix issue with Microsoft Online Services Provider configuration")]
    public class Migration4201 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
UPDATE Providers SET UseLegacyServerByDefault = 0 WHERE ProviderName = 'MicrosoftOnlineServices';
GO
");
        }

        public override void Down()
        {
        }
    }
}
