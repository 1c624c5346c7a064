/*
 * Adds the VisioPro and ProjectOnlineProf resource groups to O365ResourceGroups, each under its
 * own name check and GO batch, so either can be added when the other is already present.
 */
using FluentMigrator;
using Migration = FluentMigrator.Migration;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2041, "New O365 Resoure Groups")]
    public class Migration2041 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name='VisioPro')
BEGIN
	INSERT INTO O365ResourceGroups (Name) VALUES ('VisioPro')
END
GO
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name='ProjectOnlineProf')
BEGIN
	INSERT INTO O365ResourceGroups (Name) VALUES ('ProjectOnlineProf')
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
