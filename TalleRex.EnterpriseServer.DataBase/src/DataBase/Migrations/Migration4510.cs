/*
 * Moves two reseller properties from the ResellerSettings group to ResellerAccountProfilePolicy
 * and adds AllowCustomerCreation = True to that group for user 1.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4510, "[#13047] Migrate Reseller settings")]
    public class Migration4510 : Migration
    {
        public override void Up()
        {
            // Only SettingsName changes, so each user's stored value carries over. The insert is
            // skipped when any user already has AllowCustomerCreation under the new name, which
            // keeps reruns from adding duplicates.
            Execute.Sql(@"
-- Update SettingsName for existing AllowResellerToEditTemplate setting
UPDATE UserSettings
SET SettingsName = 'ResellerAccountProfilePolicy'
WHERE SettingsName = 'ResellerSettings' AND PropertyName = 'AllowResellerToEditTemplate';

-- Update SettingsName for existing AllowResellerToCreateCustomPlans setting
UPDATE UserSettings
SET SettingsName = 'ResellerAccountProfilePolicy'
WHERE SettingsName = 'ResellerSettings' AND PropertyName = 'AllowResellerToCreateCustomPlans';

-- Add new AllowCustomerCreation setting with default value True
INSERT INTO UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
SELECT 1, 'ResellerAccountProfilePolicy', 'AllowCustomerCreation', 'True'
WHERE NOT EXISTS (SELECT 1 FROM UserSettings WHERE SettingsName = 'ResellerAccountProfilePolicy' AND PropertyName = 'AllowCustomerCreation')
                         ");
        }

        public override void Down()
        {
        }
    }
}
