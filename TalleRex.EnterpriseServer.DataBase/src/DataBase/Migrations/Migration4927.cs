/*
 * Adds a self-service flag to user roles; its default constraint sets it to 0 for existing rows,
 * and rollback removes the flag again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4927, "#16486: User Role templates allow-org-self-service flag")]
    public class Migration4927 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF COL_LENGTH(N'dbo.UserRoles', N'AllowOrgSelfService') IS NULL
    ALTER TABLE [dbo].[UserRoles] ADD [AllowOrgSelfService] BIT NOT NULL
        CONSTRAINT [DF_UserRoles_AllowOrgSelfService] DEFAULT (0);
GO
");
        }

        public override void Down()
        {
            // The named default constraint must go first, because the column cannot be dropped
            // while it is bound.
            Execute.Sql(@"
IF COL_LENGTH(N'dbo.UserRoles', N'AllowOrgSelfService') IS NOT NULL
BEGIN
    ALTER TABLE [dbo].[UserRoles] DROP CONSTRAINT [DF_UserRoles_AllowOrgSelfService];
    ALTER TABLE [dbo].[UserRoles] DROP COLUMN [AllowOrgSelfService];
END
GO
");
        }
    }
}
