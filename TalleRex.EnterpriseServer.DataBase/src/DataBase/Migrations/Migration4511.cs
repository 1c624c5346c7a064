/*
 * Adds RestrictedAccessVersion = 'Ver0' to the EnterpriseServerSecuritySettings system settings
 * only when no row for that property exists, so an existing value is never overwritten.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4511, "Set default RestrictedAccessVersion to First (Ver0) if not already set")]
    public class Migration4511 : Migration
    {
        public override void Up()
        {
            // Because of the NOT EXISTS guard, the script can run any number of times and adds at
            // most one row.
            Execute.Sql(@"
-- Check if the RestrictedAccessVersion setting exists for EnterpriseServerSecuritySettings
-- If not, insert it with the default value 'Ver0' (which displays as 'First' in the UI)
IF NOT EXISTS (
    SELECT 1 
    FROM SystemSettings 
    WHERE SettingsName = 'EnterpriseServerSecuritySettings' 
    AND PropertyName = 'RestrictedAccessVersion'
)
BEGIN
    INSERT INTO SystemSettings (SettingsName, PropertyName, PropertyValue)
    VALUES ('EnterpriseServerSecuritySettings', 'RestrictedAccessVersion', 'Ver0')
END
");
        }

        public override void Down()
        {
        }
    }
}
