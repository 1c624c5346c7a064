/*
 * Drops the LegacyToken, LegacyTokenSalt and LegacyTokenExpirationDate columns from dbo.Users on
 * upgrade and adds them back on rollback. Each ALTER has its own existence check, so either
 * direction can run on a table where some of the columns are already in the target state.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4694, "Remove legacy portal token columns from Users")]
public class Migration4694 : Migration
{
    public override void Up()
    {
        // The three columns are checked and dropped one at a time, so a table that already lacks
        // one of them still loses the others.
        Execute.Sql(
            """
            IF EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyToken')
            BEGIN
                ALTER TABLE [dbo].[Users] DROP COLUMN LegacyToken;
            END

            IF EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyTokenSalt')
            BEGIN
                ALTER TABLE [dbo].[Users] DROP COLUMN LegacyTokenSalt;
            END

            IF EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyTokenExpirationDate')
            BEGIN
                ALTER TABLE [dbo].[Users] DROP COLUMN LegacyTokenExpirationDate;
            END
            """);
    }

    public override void Down()
    {
        // The columns come back as nullable so the ALTER succeeds on a populated table. Values
        // dropped by Up are not restored, so every row holds NULL in the re-added columns.
        Execute.Sql(
            """
            IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyToken')
            BEGIN
                ALTER TABLE [dbo].[Users] ADD LegacyToken nvarchar(255) NULL;
            END

            IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyTokenSalt')
            BEGIN
                ALTER TABLE [dbo].[Users] ADD LegacyTokenSalt nvarchar(100) NULL;
            END

            IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'Users' AND COLUMN_NAME = 'LegacyTokenExpirationDate')
            BEGIN
                ALTER TABLE [dbo].[Users] ADD LegacyTokenExpirationDate datetime NULL;
            END
            """);
    }
}
