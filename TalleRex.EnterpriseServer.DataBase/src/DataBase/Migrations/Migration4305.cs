/*
 * Adds a nullable WebsiteUrl column of up to 256 characters to OrganizationLocations, so existing
 * rows get NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4305, "#12318, [Organization > Locations] Add a new field - Website URL")]
    public class Migration4305 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER TABLE dbo.OrganizationLocations
    ADD WebsiteUrl NVARCHAR(256) NULL
GO
");
        }

        public override void Down()
        {
            // Down throws, so this migration cannot be rolled back.
            throw new System.NotSupportedException();
        }
    }
}
