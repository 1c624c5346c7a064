/*
 * Adds a nullable EditorId column to TimeEntries with a foreign key to Users.UserID, only if the
 * column is not already there. Deleting a user sets EditorId to null rather than removing the time
 * entries.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4265, "#11882 [Check In\\Out]")]
    public class Migration4265 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'TimeEntries' AND COLUMN_NAME='EditorId')
BEGIN
	ALTER TABLE TimeEntries ADD EditorId int NULL

    ALTER TABLE [dbo].[TimeEntries]  WITH CHECK ADD  CONSTRAINT [FK_TimeEntries_Editor] FOREIGN KEY([EditorId])
	    REFERENCES [dbo].[Users] ([UserID])
	    ON DELETE SET NULL
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
