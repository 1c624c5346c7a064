/*
 * Deletes every user's saved widget grid settings.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4277, "#11399: Clear widget grid settings")]
    public class Migration4277 : Migration
    {
        public override void Up()
        {
            // Only the GridSettings property under WidgetSettings is removed; all other
            // UserSettings rows stay, for every user.
            Execute.Sql(@"DELETE FROM [dbo].[UserSettings] WHERE [SettingsName] = 'WidgetSettings' AND [PropertyName] = 'GridSettings'");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
