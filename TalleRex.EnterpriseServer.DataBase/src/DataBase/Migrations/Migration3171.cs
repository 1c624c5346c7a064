/*
 * Deletes the provider named Authorize together with its services, and the resource group named
 * Ecommerce together with its quotas and plan and package links. The deletes go child rows first,
 * so rows in ServiceProperties, VirtualServices, HostingPlanQuotas and the like are gone before
 * the Services, Quotas, Providers and ResourceGroups rows they point at.
 */
using System.Linq;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(3171, "#4050. Remove ECommerce provider from DB")]
    public class Migration3171 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The explicit transaction makes the deletes commit together. Where nothing matches,
            // each delete simply affects zero rows.
            Execute.Sql(@"
begin transaction

delete from ServiceProperties where ServiceID in (select ServiceId from Services where ProviderId in (select ProviderID from Providers where ProviderName = 'Authorize'))
delete from VirtualServices where ServiceID in (select ServiceId from Services where ProviderID in (select ProviderID from Providers where ProviderName = 'Authorize'))
delete from Services where ProviderId in (select ProviderID from Providers where ProviderName = 'Authorize')

delete from HostingPlanQuotas where QuotaID in (select QuotaID from Quotas where GroupID in (select GroupId from ResourceGroups where GroupName='Ecommerce' ))
delete from PackageQuotas where QuotaID in (select QuotaID from Quotas where GroupID in (select GroupId from ResourceGroups where GroupName='Ecommerce' ))
delete from Quotas where GroupID in (select GroupId from ResourceGroups where GroupName='Ecommerce' )
delete from VirtualGroups where GroupID in (select GroupId from ResourceGroups where GroupName='Ecommerce' )
delete from PackageResources where GroupID in (select GroupId from ResourceGroups where GroupName='Ecommerce' )
delete from HostingPlanResources where GroupID in (select GroupId from ResourceGroups where GroupName='Ecommerce' )

delete from Providers where ProviderName = 'Authorize'
delete from ResourceGroups where GroupName='Ecommerce' 

commit transaction
GO
");
        }

        public override void Down()
        {
        }
    }
}
