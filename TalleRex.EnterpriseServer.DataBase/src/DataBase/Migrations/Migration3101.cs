/*
 * Repoints organization domains that reference a domain pointer to that pointer's DomainItemID.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3101L, "#2788: Organization Domain links to website instead of web domain")]
    public class Migration3101 : Migration
    {
        public override void Up()
        {
            // Only rows joined to a pointer domain are updated. ISNULL keeps the old DomainID when
            // DomainItemID is NULL. For example, pointer 12 with DomainItemID 7 becomes 7.
            this.Execute.Sql(@"
UPDATE
    ExchangeOrganizationDomains
SET
    ExchangeOrganizationDomains.DomainID = Isnull((Select DomainItemID from Domains dd where dd.DomainID = EOD.DomainID AND dd.IsDomainPointer = 1), EOD.DomainID)
FROM
    ExchangeOrganizationDomains EOD
INNER JOIN
    Domains D
ON 
    D.DomainID = EOD.DomainID
WHERE D.IsDomainPointer = 1
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
