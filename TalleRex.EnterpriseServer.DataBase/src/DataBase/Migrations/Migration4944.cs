/*
 * Adds five nullable columns to UserRoleAssignments for the assigned date, the assigning user's id
 * and name, a source, and a source detail. Down drops them in reverse order.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4944, "#16734: User Role assignment author, date and source columns")]
    public class Migration4944 : Migration
    {
        public override void Up()
        {
            // Because each new column allows NULL, existing assignment rows get NULL and no
            // default is needed. Each ALTER has its own COL_LENGTH check and GO batch, so a column
            // that already exists is skipped and the rest are still added.
            Execute.Sql(@"
IF COL_LENGTH(N'dbo.UserRoleAssignments', N'AssignedDate') IS NULL
    ALTER TABLE [dbo].[UserRoleAssignments] ADD [AssignedDate] DATETIME NULL;
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'AssignedByUserId') IS NULL
    ALTER TABLE [dbo].[UserRoleAssignments] ADD [AssignedByUserId] INT NULL;
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'AssignedByName') IS NULL
    ALTER TABLE [dbo].[UserRoleAssignments] ADD [AssignedByName] NVARCHAR(256) NULL;
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'Source') IS NULL
    ALTER TABLE [dbo].[UserRoleAssignments] ADD [Source] NVARCHAR(32) NULL;
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'SourceDetail') IS NULL
    ALTER TABLE [dbo].[UserRoleAssignments] ADD [SourceDetail] NVARCHAR(500) NULL;
GO
");
        }

        public override void Down()
        {
            // Each drop is guarded the same way, so Down also succeeds when only some of the
            // columns exist.
            Execute.Sql(@"
IF COL_LENGTH(N'dbo.UserRoleAssignments', N'SourceDetail') IS NOT NULL
    ALTER TABLE [dbo].[UserRoleAssignments] DROP COLUMN [SourceDetail];
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'Source') IS NOT NULL
    ALTER TABLE [dbo].[UserRoleAssignments] DROP COLUMN [Source];
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'AssignedByName') IS NOT NULL
    ALTER TABLE [dbo].[UserRoleAssignments] DROP COLUMN [AssignedByName];
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'AssignedByUserId') IS NOT NULL
    ALTER TABLE [dbo].[UserRoleAssignments] DROP COLUMN [AssignedByUserId];
GO

IF COL_LENGTH(N'dbo.UserRoleAssignments', N'AssignedDate') IS NOT NULL
    ALTER TABLE [dbo].[UserRoleAssignments] DROP COLUMN [AssignedDate];
GO
");
        }
    }
}
