/*
 * Adds a LastUpdated datetimeoffset column to TimeEntries when it is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4274, "#11882 [Check In\\Out]")]
    public class Migration4274 : Migration
    {
        public override void Up()
        {
            // The information_schema check skips the ALTER if the column already exists.
            // DEFAULT(GETDATE()) gives existing rows the time at which the migration runs.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'TimeEntries' AND COLUMN_NAME='LastUpdated')
BEGIN
	ALTER TABLE TimeEntries ADD LastUpdated [datetimeoffset](7) NOT NULL DEFAULT(GETDATE())
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
