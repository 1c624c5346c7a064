/*
 * Removes the Lync2010, Lync2013 and Lync2013HP providers and points SkypeForBusiness2015 at a
 * type in the TalleRex.Providers.SkypeForBusiness2015 assembly. Their ServiceDefaultProperties and
 * Services rows are deleted before the Providers rows, so no remaining row refers to a removed
 * provider.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3255, "#5759. HostedSolution: Reorganize TalleRex.Server code for SkypeForBusyness")]
    public class Migration3255 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"delete sdp
from 
	ServiceDefaultProperties sdp
	join Providers p on p.ProviderID = sdp.ProviderID 
where
	p.ProviderName in('Lync2010', 'Lync2013', 'Lync2013HP')

delete s
from 
	[Services] s
	join Providers p on p.ProviderID = s.ProviderID 
where
	p.ProviderName in('Lync2010', 'Lync2013', 'Lync2013HP')


delete p from dbo.Providers p where p.ProviderName in('Lync2010', 'Lync2013', 'Lync2013HP')

update [dbo].[Providers] set 
    ProviderType = 'TalleRex.Providers.SkypeForBusiness2015, TalleRex.Providers.SkypeForBusiness2015'
where ProviderName = 'SkypeForBusiness2015'");
        }

        public override void Down()
        {
        }
    }
}
