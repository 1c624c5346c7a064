/*
 * Adds a nullable CynedexDomainId column to DomainRegistrarDomains that references
 * Domains.DomainID, then fills it wherever a registrar domain's Name equals a Domains.DomainName.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using System;
using System.Data;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(14, "CynedexDomainId: column added")]
	public class Migration0014 : Migration
	{
		public override void Up()
		{
			// If the column already exists, both the column creation and the backfill are skipped.
			if (this.ColumnExists("DomainRegistrarDomains", "CynedexDomainId", "dbo"))
				return;

			// SetNull clears the link when the referenced domain is deleted. COLLATE
			// DATABASE_DEFAULT in the backfill lets the two name columns be compared even when
			// their collations differ.
			this.Create.Column("CynedexDomainId").OnTable("DomainRegistrarDomains").InSchema("dbo").AsInt32().Nullable()
				.ForeignKey("Domains", "DomainID").OnDelete(Rule.SetNull);

			// Attempt to UPDATE CynedexDomainIds
			this.Execute.Sql(@"UPDATE drd
	SET drd.CynedexDomainId=d.DomainID
FROM DomainRegistrarDomains drd
JOIN Domains d ON d.DomainName COLLATE DATABASE_DEFAULT  = drd.Name COLLATE DATABASE_DEFAULT");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}

}
