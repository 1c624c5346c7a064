/*
 * Adds two nullable decimal(18,2) price columns, PrivateDomainPrice on EcProductPrices and
 * DomainTransferFee on EcProducts, each only when sys.columns shows it missing, so the script can
 * run again without error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(34, "Godaddy: new pricing #4294")]
public class Migration0034 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE Name = N'PrivateDomainPrice' AND Object_ID = Object_ID(N'EcProductPrices'))
BEGIN
    ALTER TABLE EcProductPrices ADD PrivateDomainPrice decimal(18,2) NULL;
END
IF NOT EXISTS(SELECT * FROM sys.columns WHERE Name = N'DomainTransferFee' AND Object_ID = Object_ID(N'EcProducts'))
BEGIN
    ALTER TABLE EcProducts ADD DomainTransferFee decimal(18,2) NULL;
END
");
    }

    public override void Down()
    {
    }
}
