/*
 * Removes the Godaddy provider and the DomainRegistrar resource group in one explicit transaction.
 * The provider's service rows and the rows that depend on them go first, then the group's quotas
 * and group-scoped resource rows, and last the Providers and ResourceGroups rows themselves.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3178, "Remove Godaddy provider #4050")]
    public class Migration3178 : Migration
    {
        public override void Up()
        {
            // Order matters because each DELETE finds its rows through subqueries on Services,
            // Quotas, Providers or ResourceGroups. Deleting Services before ServiceProperties, or
            // Quotas before HostingPlanQuotas, would make those subqueries return nothing and
            // leave the dependent rows behind. If no Godaddy provider or DomainRegistrar group
            // exists, every statement deletes zero rows.
            this.Execute.Sql(@"
begin transaction

delete from ServiceProperties where ServiceID in (select ServiceId from Services where ProviderId in (select ProviderID from Providers where ProviderName = 'Godaddy'))
delete from VirtualServices where ServiceID in (select ServiceId from Services where ProviderID in (select ProviderID from Providers where ProviderName = 'Godaddy'))
delete from dbo.DomainRegistrarShoppers WHERE ServiceId IN (SELECT ServiceId from Services where ProviderId in (select ProviderID from Providers where ProviderName = 'Godaddy'))
delete from Services where ProviderId in (select ProviderID from Providers where ProviderName = 'Godaddy')

delete from HostingPlanQuotas where QuotaID in (select QuotaID from Quotas where GroupID in (select GroupId from ResourceGroups where GroupName='DomainRegistrar' ))
delete from PackageQuotas where QuotaID in (select QuotaID from Quotas where GroupID in (select GroupId from ResourceGroups where GroupName='DomainRegistrar' ))
delete from Quotas where GroupID in (select GroupId from ResourceGroups where GroupName='DomainRegistrar' )
delete from VirtualGroups where GroupID in (select GroupId from ResourceGroups where GroupName='DomainRegistrar' )
delete from PackageResources where GroupID in (select GroupId from ResourceGroups where GroupName='DomainRegistrar' )
delete from HostingPlanResources where GroupID in (select GroupId from ResourceGroups where GroupName='DomainRegistrar' )

delete from Providers where ProviderName = 'Godaddy'
delete from ResourceGroups where GroupName='DomainRegistrar' 

commit transaction
GO
");
        }

        public override void Down()
        {
        }
    }
}
