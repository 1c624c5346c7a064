/*
 * Seeds the MsSqlPolicy property AllowWebsiteAppPoolUsersAsDatabaseUsers with the value 'True' for
 * UserID 1.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4516, "#13394: [Policy] Add “Allow Website App Pool Users as Database Users” Toggle to MS SQL Policy")]
	public class Migration4516 : Migration
	{
		public override void Up()
		{
			// The existence check does not filter on UserID, so if any user already has this
			// property, no row is inserted for user 1 either.
			Execute.Sql(@"
                IF NOT EXISTS (SELECT * FROM UserSettings WHERE SettingsName = 'MsSqlPolicy' AND PropertyName = 'AllowWebsiteAppPoolUsersAsDatabaseUsers')
                BEGIN
                    INSERT INTO UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
                    VALUES(1, 'MsSqlPolicy', 'AllowWebsiteAppPoolUsersAsDatabaseUsers', 'True')
                END
                GO
            ");
		}

		public override void Down()
		{
		}
	}
}
