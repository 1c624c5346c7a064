/*
 * Calls dbo.DropFk for Device.SettingId and then adds FK_Device_SettingId to WinAgentSettings.Id
 * with ON DELETE SET NULL. As a result, deleting a settings row clears SettingId on its devices
 * instead of being blocked.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Customer deletion issue
    /// </summary>
    [Migration(3279, "#7259: Customer deletion issue")]
    public class Migration3279 : Migration
    {
        public override void Up()
        {
            // GO puts the ALTER TABLE in its own batch after the dbo.DropFk call on the same
            // column.
            Execute.Sql(@"exec dbo.DropFk @table='Device', @column='SettingId';
GO
ALTER TABLE Device
ADD CONSTRAINT FK_Device_SettingId
    FOREIGN KEY (SettingId)
    REFERENCES WinAgentSettings
        (Id)
    ON DELETE SET NULL
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
