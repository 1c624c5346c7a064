/*
 * Adds a nullable CustomerPo nvarchar(256) column to EcSubscriptions when it is missing. Existing
 * subscriptions get NULL, and a repeated run changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4110, "#11222: CustomerPO field for ConnectWise invoices")]
public class Migration4110 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'EcSubscriptions' AND COLUMN_NAME='CustomerPo')
BEGIN
	ALTER TABLE EcSubscriptions ADD CustomerPo nvarchar(256) NULL
END
GO
");
	}

    public override void Down()
    {
    }
}
