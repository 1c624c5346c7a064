/*
 * Adds a non-null Site integer, which existing rows get as 0 from its default, and a nullable
 * IpAddress column to TimeEntries; only Site is checked, so both columns are added together or
 * neither is.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4255, "#11882 [Check In\\Out]")]
    public class Migration4255 : FluentMigrator.Migration
    {
		public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'TimeEntries' AND COLUMN_NAME='Site')
BEGIN
	ALTER TABLE TimeEntries ADD Site int NOT NULL DEFAULT 0
	ALTER TABLE TimeEntries ADD IpAddress nvarchar(MAX) NULL
END
GO
");
		}

        public override void Down()
        {
            throw new NotSupportedException();
        }
	}
}
