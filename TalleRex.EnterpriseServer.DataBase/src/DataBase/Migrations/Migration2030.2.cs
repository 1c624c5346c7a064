/*
 * Adds a 'Dynamics' entry to O365ResourceGroups unless a row with that name already exists; only
 * Name is supplied.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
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
