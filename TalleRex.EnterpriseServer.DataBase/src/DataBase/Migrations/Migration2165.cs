/*
 * Moves six private network settings from the VpsPolicy user settings into ServiceProperties.
 * Matching service properties take the user setting's value, and then those user setting rows are
 * deleted.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2165, "#1435 HyperV")]
    public class Migration2165 : Migration
    {
        public override void Up()
        {
            // The UPDATE must run before the DELETE, because the values it copies come from the
            // very rows the DELETE removes.
            Execute.Sql(@"
UPDATE SP
SET SP.PropertyValue = US.PropertyValue
FROM ServiceProperties SP
JOIN UserSettings US ON US.PropertyName=SP.PropertyName AND US.SettingsName='VpsPolicy'
WHERE SP.PropertyName IN ('PrivateNetworkFormat',
	'PrivateIPAddress',
	'PrivateSubnetMask',
	'PrivateDefaultGateway',
	'PrivatePreferredNameServer',
	'PrivateAlternateNameServer');
GO
DELETE FROM UserSettings WHERE SettingsName = 'VpsPolicy' AND PropertyName IN 
('PrivateNetworkFormat',
        'PrivateIPAddress',
        'PrivateSubnetMask',
        'PrivateDefaultGateway',
        'PrivatePreferredNameServer',
        'PrivateAlternateNameServer');
GO
");
        }

        public override void Down()
        {
        }
    }
}
