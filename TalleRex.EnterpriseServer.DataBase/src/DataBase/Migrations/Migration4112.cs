/*
 * Renames quota 34 to Web.HideAuthSettings and updates its description in place, keeping its
 * QuotaID. Running it again writes the same values.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4112, "#11403: Rename Web Security quota")]
public class Migration4112 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
UPDATE Quotas
SET QuotaName = 'Web.HideAuthSettings', QuotaDescription = 'Hide Authentication Settings'
WHERE QuotaID = 34;
");
	}

    public override void Down()
    {
    }
}
