/*
 * Deletes the RestrictedAccessVersion property of EnterpriseServerSecuritySettings from
 * SystemSettings; the group's other properties stay, and an absent row deletes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4842, "#14737 Remove RestrictedAccessVersion system setting")]
    public class Migration4842 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
DELETE FROM [dbo].[SystemSettings]
WHERE [SettingsName] = N'EnterpriseServerSecuritySettings'
  AND [PropertyName] = N'RestrictedAccessVersion';
");
        }


        public override void Down()
        {
        }
    }
}
