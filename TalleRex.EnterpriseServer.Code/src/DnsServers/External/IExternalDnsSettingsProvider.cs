/*
 * Declares a single Get call returning the external DNS settings.
 */
namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public interface IExternalDnsSettingsProvider
    {
        ExternalDnsSettings Get();
    }
}
