/*
 * Drops the ConrolInheritance and ConrolBoolValue columns from dbo.WinAgentSettingsKeys when
 * version 11 is applied.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(11, "WinAgentSettingsKeys: fields deleted")]
public class Migration0011 : Migration
{
    public override void Up()
    {
        // Each column is checked on its own through ColumnExists, so a database where one or both
        // are already gone still migrates without a delete error.
        if (this.ColumnExists("WinAgentSettingsKeys", "ConrolInheritance", "dbo"))
        {
            Delete.Column("ConrolInheritance")
                .FromTable("WinAgentSettingsKeys")
                .InSchema("dbo");
        }

        if (this.ColumnExists("WinAgentSettingsKeys", "ConrolBoolValue", "dbo"))
        {
            Delete.Column("ConrolBoolValue")
                .FromTable("WinAgentSettingsKeys")
                .InSchema("dbo");
        }
    }

    public override void Down()
    {
    }
}
