using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxies of the OCS, Belnetia and hosted SharePoint grids (the esOCS, esBelnetia, esHostedSharePointServers(Ent) services).</summary>
    public partial class ES
    {
        public esOCS OCS => Get<esOCS>();
        public esBelnetia Belnetia => Get<esBelnetia>();
        public esHostedSharePointServers HostedSharePointServers => Get<esHostedSharePointServers>();
        public esHostedSharePointServersEnt HostedSharePointServersEnt => Get<esHostedSharePointServersEnt>();
    }
}
