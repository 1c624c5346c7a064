using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3256, "#5760. HostedSolution: Reorganize TalleRex.Server code for Sharepoint")]
    public class Migration3256 : Migration
    {
        public override void Up()
        {
            // HostedSharePoint2010 is removed child rows first, like the Lync providers. The three
            // remaining SharePoint providers are repointed to types in the
            // TalleRex.Providers.SharePoint assembly. A ProviderName with no matching row updates
            // nothing.
            Execute.Sql(@"
delete sdp
from 
	ServiceDefaultProperties sdp
	join Providers p on p.ProviderID = sdp.ProviderID 
where
	p.ProviderName in('HostedSharePoint2010')

delete s
from 
	[Services] s
	join Providers p on p.ProviderID = s.ProviderID 
where
	p.ProviderName in('HostedSharePoint2010')

delete p
from 
	Providers p
where
	p.ProviderName in('HostedSharePoint2010')

update [dbo].[Providers] set 
    ProviderType = 'TalleRex.Providers.HostedSolution.HostedSharePointServer2013, TalleRex.Providers.SharePoint'
where ProviderName = 'HostedSharePoint2013'

update [dbo].[Providers] set 
    ProviderType = 'TalleRex.Providers.HostedSolution.HostedSharePointServer2013Ent, TalleRex.Providers.SharePoint'
where ProviderName = 'HostedSharePoint2013Ent'

update [dbo].[Providers] set 
    ProviderType = 'TalleRex.Providers.HostedSolution.HostedSharePointServer2016, TalleRex.Providers.SharePoint'
where ProviderName = 'HostedSharePoint2016'
");
        }

        public override void Down()
        {
        }
    }
}
