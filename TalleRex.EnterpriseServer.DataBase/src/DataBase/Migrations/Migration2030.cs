/*
 * Adds a resource group named Dynamics to O365ResourceGroups, inserting it only when no row with
 * that name exists, so repeated runs leave a single row.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2030, "Dynamics O365 Resoure Group")]
    public class Migration2030 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name='Dynamics')
BEGIN
	INSERT INTO O365ResourceGroups (Name) VALUES ('Dynamics')
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
