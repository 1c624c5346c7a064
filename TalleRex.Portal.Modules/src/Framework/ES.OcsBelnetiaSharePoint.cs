using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxies of the OCS, Belnetia and hosted SharePoint grids (the esOCS, esBelnetia, esHostedSharePointServers(Ent) services), and the audit log archive the audit log grid pages (AuditLogHelper: esAuditLogArchive/GetAuditLogRecordsPaged, the call form it makes).</summary>
    public partial class ES
    {
        public esOCS OCS => Get<esOCS>();
        public esBelnetia Belnetia => Get<esBelnetia>();
        public esHostedSharePointServers HostedSharePointServers => Get<esHostedSharePointServers>();
        public esHostedSharePointServersEnt HostedSharePointServersEnt => Get<esHostedSharePointServersEnt>();
        public esAuditLogArchive AuditLogArchive => Get<esAuditLogArchive>();
    }
}
