/*
 * Migration 2 replaces the foreign keys on WinAgentSettings.ItemId and
 * WinAgentSettingsValues.SettingId with cascading ones. Each key is first dropped through
 * dbo.DropFk, which is called with the table and column rather than a constraint name, and is then
 * recreated under a fixed name.
 */
using System.Data;
using FluentMigrator;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2, "WinAgentSettingsFix")]
    public class Migration0002 : Migration
    {
        public override void Up()
        {
            Execute.Sql("EXEC dbo.DropFk @table='WinAgentSettings', @column='ItemId';");
            Create.ForeignKey("FK_WinAgentSettings_ItemId")
                .FromTable("WinAgentSettings").InSchema("dbo")
                .ForeignColumn("ItemId")
                .ToTable("ServiceItems").InSchema("dbo")
                .PrimaryColumn("ItemId")
                .OnDelete(Rule.Cascade);


            // Together the two keys form a chain: deleting a ServiceItems row removes its
            // WinAgentSettings rows, and those deletions in turn remove their values.
            Execute.Sql("EXEC dbo.DropFk @table='WinAgentSettingsValues', @column='SettingId';");
            Create.ForeignKey("FK_WinAgentSettingsValues_SettingId")
                .FromTable("WinAgentSettingsValues").InSchema("dbo")
                .ForeignColumn("SettingId")
                .ToTable("WinAgentSettings").InSchema("dbo")
                .PrimaryColumn("Id")
                .OnDelete(Rule.Cascade);
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
