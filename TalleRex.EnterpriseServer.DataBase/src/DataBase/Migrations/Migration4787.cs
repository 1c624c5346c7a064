/*
 * Adds a nullable 500-character string column to PtoRequests for personal time-entry ids and seeds
 * two CheckInPolicy settings rows with default values. Both steps check before acting, so Up can
 * run again without adding the column twice or duplicating rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4787, "[#14490] Add ConnectWisePersonalTimeEntryIds to PtoRequests and seed default Personal Time charge code / work type into Check-In Policy")]
    public class Migration4787 : Migration
    {
        public override void Up()
        {
            // The FluentMigrator schema check keeps Alter.Table from failing when the column is
            // already present.
            if (!Schema.Table("PtoRequests").Column("ConnectWisePersonalTimeEntryIds").Exists())
            {
                Alter.Table("PtoRequests")
                    .AddColumn("ConnectWisePersonalTimeEntryIds")
                    .AsString(500)
                    .Nullable();
            }

            // Seed defaults if not already present.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'CheckInPolicy')
BEGIN
    IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'CheckInPolicy' AND PropertyName = 'CheckInPolicyPersonalTimeChargeCode')
        INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
        VALUES (1, 'CheckInPolicy', 'CheckInPolicyPersonalTimeChargeCode', 'Personal time');

    IF NOT EXISTS (SELECT 1 FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = 'CheckInPolicy' AND PropertyName = 'CheckInPolicyPersonalTimeWorkType')
        INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue)
        VALUES (1, 'CheckInPolicy', 'CheckInPolicyPersonalTimeWorkType', 'Personal');
END
");
        }

        public override void Down()
        {
        }
    }
}
