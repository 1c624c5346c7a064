/*
 * Resolves gateway host names to IP lists and works out the MX host IPs expected for an email
 * security route.
 */
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.DomainsReport;

public interface IGatewayConnectorService
{
    List<string> ResolveGatewayIps(IEnumerable<string> hosts);
    List<string> GetExpectedMxHostIps(EmailSecurityRoute route, ExternalFQDN emailSecurityServiceMx);
}
