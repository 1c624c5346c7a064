/*
 * Adds a nullable CynedexDomainId foreign key to Domains.DomainID on dbo.DomainRegistrarDomains
 * and fills it by matching domain names. Rule.SetNull clears the column when the referenced domain
 * is deleted.
 */
using System.Data;
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(14, "CynedexDomainId: column added")]
public class Migration0014 : Migration
{
    public override void Up()
    {
        if (!this.ColumnExists("DomainRegistrarDomains", "CynedexDomainId", "dbo"))
        {
            Create.Column("CynedexDomainId")
                .OnTable("DomainRegistrarDomains")
                .InSchema("dbo")
                .AsInt32()
                .Nullable()
                .ForeignKey("Domains", "DomainID")
                .OnDelete(Rule.SetNull);

            // This runs only when the column was just created. Both sides use DATABASE_DEFAULT
            // collation, so names compare even if their columns differ in collation. Rows with no
            // match keep NULL.
            Execute.Sql(@"UPDATE drd
	SET drd.CynedexDomainId=d.DomainID
FROM DomainRegistrarDomains drd
JOIN Domains d ON d.DomainName COLLATE DATABASE_DEFAULT  = drd.Name COLLATE DATABASE_DEFAULT");
        }
    }

    public override void Down()
    {
    }
}
