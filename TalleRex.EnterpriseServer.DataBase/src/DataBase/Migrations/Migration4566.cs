/*
 * Adds an AutoRenewPassword flag to CreateUserRules, unless the column already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4566, "#13569: Expand User Creation Rules to Support Additional User Fields")]
    public class Migration4566 : Migration
    {

        public override void Up()
        {

            // The column is NOT NULL with a default of 0, so existing rules read as false.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules' AND COLUMN_NAME='AutoRenewPassword')
BEGIN
	ALTER TABLE [dbo].[CreateUserRules] ADD AutoRenewPassword bit NOT NULL DEFAULT 0;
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
