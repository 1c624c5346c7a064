/*
 * Migration version 2 recreates the two WinAgentSettings foreign keys with cascading deletes,
 * after running dbo.DropFk on the same table and column. Removing a ServiceItems row then removes
 * its WinAgentSettings rows, and those deletes remove their WinAgentSettingsValues rows; Down is
 * empty.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2, "WinAgentSettingsFix")]
    public class Migration0002 : Migration
    {
        public override void Up()
        {
            Execute.Sql("EXEC dbo.DropFk @table='WinAgentSettings', @column='ItemId';");
            Create.ForeignKey("FK_WinAgentSettings_ItemId")
                .FromTable("WinAgentSettings").InSchema("dbo").ForeignColumn("ItemId")
                .ToTable("ServiceItems").InSchema("dbo").PrimaryColumn("ItemId")
                .OnDelete(System.Data.Rule.Cascade);;
            
            Execute.Sql("EXEC dbo.DropFk @table='WinAgentSettingsValues', @column='SettingId';");
            Create.ForeignKey("FK_WinAgentSettingsValues_SettingId")
                .FromTable("WinAgentSettingsValues").InSchema("dbo").ForeignColumn("SettingId")
                .ToTable("WinAgentSettings").InSchema("dbo").PrimaryColumn("Id")
                .OnDelete(System.Data.Rule.Cascade);
        }

        public override void Down()
        {
        }
    }
}
