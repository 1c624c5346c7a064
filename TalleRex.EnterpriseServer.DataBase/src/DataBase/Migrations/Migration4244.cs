/*
 * Adds Comment, LunchStartDate and LunchEndDate as nullable columns to TimeEntries. Only the
 * presence of Comment is checked, so if Comment already exists, none of the three columns is
 * added.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4244, "#11882 [Check In\\Out]")]
    public class Migration4244 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'TimeEntries' AND COLUMN_NAME='Comment')
BEGIN
	ALTER TABLE TimeEntries ADD Comment nvarchar(MAX) NULL
	ALTER TABLE TimeEntries ADD LunchStartDate DateTimeOffset NULL
	ALTER TABLE TimeEntries ADD LunchEndDate DateTimeOffset NULL
END
GO
");
        }
        public override void Down()
        {
        }
    }
}
