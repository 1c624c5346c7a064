/*
 * Widens WebDavPortalInstances.AccessToken to nvarchar(512) NOT NULL when the column is shorter,
 * so an encrypted token fits.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5018, "#18056: WebDavPortalInstances.AccessToken holds the encrypted token (nvarchar(512))")]
    public class Migration5018 : Migration
    {
        public override void Up()
        {
            // Columns of 512 or more, and nvarchar(max), whose length reads as -1, fail the
            // BETWEEN test and are left alone, so a rerun changes nothing.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns
           WHERE TABLE_NAME = 'WebDavPortalInstances' AND COLUMN_NAME = 'AccessToken'
             AND CHARACTER_MAXIMUM_LENGTH BETWEEN 0 AND 511)
BEGIN
    ALTER TABLE [dbo].[WebDavPortalInstances] ALTER COLUMN [AccessToken] [nvarchar](512) NOT NULL
END
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
