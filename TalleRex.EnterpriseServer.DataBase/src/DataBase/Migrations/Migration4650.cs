using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4650, "User Story 13980: [Intune Apps] Company Portal - Add CompanyPortalGroupId to IntuneAppsOrgs for Company Portal visibility")]
    public class Migration4650 : Migration
    {
        /// <summary>
        /// The sys.columns check lets Up run again without error once the column exists. A NOT NULL
        /// column needs the default so that existing rows receive a value.
        /// </summary>
        public override void Up()
        {
            // [Intune Apps] Company Portal - Add CompanyPortalGroupId to IntuneAppsOrgs for Company Portal visibility
            // Add CompanyPortalGroupId column to IntuneAppsOrgs table
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('IntuneAppsOrgs') AND name = 'CompanyPortalGroupId')
BEGIN
    ALTER TABLE [dbo].[IntuneAppsOrgs]
    ADD [CompanyPortalGroupId] UNIQUEIDENTIFIER NOT NULL DEFAULT('00000000-0000-0000-0000-000000000000')
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
