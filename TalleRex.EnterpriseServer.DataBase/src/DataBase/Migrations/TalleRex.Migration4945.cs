/*
 * Creates the UserRoleAssignmentHistory table and two indexes on it, and Down drops the table.
 * Each step is guarded, so a rerun skips objects that already exist. Rows keep names
 * (AccountDisplayName, UserRoleName, ByName) beside the ids, and no foreign keys link those ids to
 * other tables.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4945, "#16734: User Role assignment history table")]
	public class Migration4945 : Migration
	{
		public override void Up()
		{
			// The GO lines split this into separate batches, so each index check runs after the
			// table batch has finished. Both indexes start with OrgItemId and end with Date DESC,
			// so rows for one account or one role in an organization can be read newest first
			// without a separate sort.
			Execute.Sql(@"
IF OBJECT_ID(N'dbo.UserRoleAssignmentHistory', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[UserRoleAssignmentHistory] (
        [Id] INT IDENTITY(1,1) NOT NULL,
        [OrgItemId] INT NOT NULL,
        [AccountId] INT NOT NULL,
        [AccountDisplayName] NVARCHAR(256) NULL,
        [UserRoleId] INT NOT NULL,
        [UserRoleName] NVARCHAR(256) NULL,
        [Action] NVARCHAR(16) NOT NULL,
        [Source] NVARCHAR(32) NULL,
        [SourceDetail] NVARCHAR(500) NULL,
        [ByUserId] INT NULL,
        [ByName] NVARCHAR(256) NULL,
        [Date] DATETIME NOT NULL,
        CONSTRAINT [PK_UserRoleAssignmentHistory] PRIMARY KEY ([Id])
    );
END
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes
               WHERE name = N'IX_UserRoleAssignmentHistory_OrgItemId_AccountId_Date'
                 AND object_id = OBJECT_ID(N'dbo.UserRoleAssignmentHistory'))
    CREATE INDEX [IX_UserRoleAssignmentHistory_OrgItemId_AccountId_Date]
        ON [dbo].[UserRoleAssignmentHistory] ([OrgItemId], [AccountId], [Date] DESC);
GO

IF NOT EXISTS (SELECT 1 FROM sys.indexes
               WHERE name = N'IX_UserRoleAssignmentHistory_OrgItemId_UserRoleId_Date'
                 AND object_id = OBJECT_ID(N'dbo.UserRoleAssignmentHistory'))
    CREATE INDEX [IX_UserRoleAssignmentHistory_OrgItemId_UserRoleId_Date]
        ON [dbo].[UserRoleAssignmentHistory] ([OrgItemId], [UserRoleId], [Date] DESC);
GO
");
		}

		public override void Down()
		{
			// Dropping the table also drops both of its indexes.
			Execute.Sql(@"
IF OBJECT_ID(N'dbo.UserRoleAssignmentHistory', N'U') IS NOT NULL
    DROP TABLE [dbo].[UserRoleAssignmentHistory];
GO
");
		}
	}
}
