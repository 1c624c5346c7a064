/*
 * Deletes every UserSettings row whose SettingsName contains WidgetSettings at any position,
 * because the LIKE pattern has wildcards at both ends. Running it again removes only rows created
 * since the last run.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4396, "#12689: Reset gridstack layout settings for all users")]
    public class Migration4396 : Migration
    {
        public override void Up()
        {
            Execute.Sql("DELETE FROM [dbo].[UserSettings] WHERE [SettingsName] LIKE '%WidgetSettings%';");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
