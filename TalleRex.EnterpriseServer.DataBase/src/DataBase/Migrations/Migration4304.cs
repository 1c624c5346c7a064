/*
 * Renames stored user settings from DashboardWidgetSettingsPolicy to ConnectWisePolicy; rollback
 * is not supported.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4304, "#12275. Implement a new section under ConnectWise Integration Policy.")]
    public class Migration4304 : Migration
    {        
        public override void Up()
        {
            // A second run matches no rows, since no row keeps the old name.
            Execute.Sql( @"UPDATE [dbo].[UserSettings] SET [SettingsName] = 'ConnectWisePolicy' WHERE [SettingsName] = 'DashboardWidgetSettingsPolicy'"
            );
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
