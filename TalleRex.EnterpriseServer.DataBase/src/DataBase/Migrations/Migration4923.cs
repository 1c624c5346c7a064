/*
 * Adds two tables keyed to ExchangeAccounts. UserRoleAssignments links accounts to UserRoles, and
 * UserRoleComplianceStatus keeps one cached check result per account. Both cascade when an account
 * is deleted, and assignments also cascade when their role is removed. UserRoles must already
 * exist, which the table rename in migration 4922 provides, since that version runs first.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4923, "#15526: User Role assignments and cached compliance status")]
public class Migration4923 : Migration
{
    public override void Up()
    {
        // The unique index on (AccountId, UserRoleId) rejects assigning the same role to one
        // account twice and serves lookups by account. The separate UserRoleId index covers
        // lookups by role, which the pair index cannot seek on because it leads with AccountId.
        // Each table is created only when absent.
        Execute.Sql(
            """
            IF OBJECT_ID(N'dbo.UserRoleAssignments', N'U') IS NULL
            BEGIN
                CREATE TABLE [dbo].[UserRoleAssignments] (
                    [Id] INT IDENTITY(1,1) NOT NULL,
                    [UserRoleId] INT NOT NULL,
                    [AccountId] INT NOT NULL,
                    CONSTRAINT [PK_UserRoleAssignments] PRIMARY KEY ([Id]),
                    CONSTRAINT [FK_UserRoleAssignments_UserRoles] FOREIGN KEY ([UserRoleId])
                        REFERENCES [dbo].[UserRoles] ([Id]) ON DELETE CASCADE,
                    CONSTRAINT [FK_UserRoleAssignments_ExchangeAccounts] FOREIGN KEY ([AccountId])
                        REFERENCES [dbo].[ExchangeAccounts] ([AccountID]) ON DELETE CASCADE
                );

                CREATE UNIQUE INDEX [IX_UserRoleAssignments_AccountId_UserRoleId]
                    ON [dbo].[UserRoleAssignments] ([AccountId], [UserRoleId]);

                CREATE INDEX [IX_UserRoleAssignments_UserRoleId]
                    ON [dbo].[UserRoleAssignments] ([UserRoleId]);
            END
            GO

            IF OBJECT_ID(N'dbo.UserRoleComplianceStatus', N'U') IS NULL
            BEGIN
                CREATE TABLE [dbo].[UserRoleComplianceStatus] (
                    [AccountId] INT NOT NULL,
                    [IssueCount] INT NOT NULL,
                    [CheckedDate] DATETIME NOT NULL,
                    [Issues] NVARCHAR(MAX) NULL,
                    CONSTRAINT [PK_UserRoleComplianceStatus] PRIMARY KEY ([AccountId]),
                    CONSTRAINT [FK_UserRoleComplianceStatus_ExchangeAccounts] FOREIGN KEY ([AccountId])
                        REFERENCES [dbo].[ExchangeAccounts] ([AccountID]) ON DELETE CASCADE
                );
            END
            GO
            """);
    }

    public override void Down()
    {
        // Drops both tables if they exist. Neither references the other, so the order of the drops
        // does not matter to their constraints.
        Execute.Sql(
            """
            IF OBJECT_ID(N'dbo.UserRoleComplianceStatus', N'U') IS NOT NULL
                DROP TABLE [dbo].[UserRoleComplianceStatus];
            GO

            IF OBJECT_ID(N'dbo.UserRoleAssignments', N'U') IS NOT NULL
                DROP TABLE [dbo].[UserRoleAssignments];
            GO
            """);
    }
}
