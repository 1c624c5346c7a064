/*
 * Adds one O365ResourceGroups row named Intune unless a row with that name already exists, so
 * reruns add nothing; Down is empty and leaves the row in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4715, "Add Intune to O365ResourceGroups")]
    public class Migration4715 : Migration
    {
        public override void Up()
        {
            const string script = @"
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='Intune')
BEGIN
	INSERT INTO O365ResourceGroups ([Name])
	VALUES('Intune')
END
GO
";
            Execute.Sql(script);
        }

        public override void Down()
        {
        }
    }
}
