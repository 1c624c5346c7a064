/*
 * Adds a nullable WinAgentSettingsKeyId column to Applications with a foreign key to
 * WinAgentSettingsKeys, and Down removes the two in reverse order.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4701, "Add WinAgentSettingsKeyId FK to Applications table")]
public class Migration4701 : Migration
{
    public override void Up()
    {
        // The column has to exist before the constraint can reference it. Because the column is
        // nullable, existing rows get NULL, which the foreign key accepts. Each step has its own
        // existence check, so a rerun skips whatever is already in place.
        Execute.Sql(
            """
            IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Applications') AND name = 'WinAgentSettingsKeyId')
            BEGIN
                ALTER TABLE [dbo].[Applications] ADD [WinAgentSettingsKeyId] INT NULL;
            END

            IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_Applications_WinAgentSettingsKeys')
            BEGIN
                ALTER TABLE [dbo].[Applications]
                    ADD CONSTRAINT [FK_Applications_WinAgentSettingsKeys]
                    FOREIGN KEY ([WinAgentSettingsKeyId]) REFERENCES [dbo].[WinAgentSettingsKeys] ([Id]);
            END
            """
        );
    }

    public override void Down()
    {
        // The constraint is dropped first because SQL Server refuses to drop a column that a
        // constraint still depends on.
        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_Applications_WinAgentSettingsKeys')
            BEGIN
                ALTER TABLE [dbo].[Applications] DROP CONSTRAINT [FK_Applications_WinAgentSettingsKeys];
            END

            IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Applications') AND name = 'WinAgentSettingsKeyId')
            BEGIN
                ALTER TABLE [dbo].[Applications] DROP COLUMN [WinAgentSettingsKeyId];
            END
            """
        );
    }
}
