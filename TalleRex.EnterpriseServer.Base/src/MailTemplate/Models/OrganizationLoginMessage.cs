/*
 * Letter data for an organization user's login: the IP, whois text, login name and geolocation.
 * The OrganizationUser itself is marked IgnoreStatement.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Templates.Attributes;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class OrganizationLoginMessage : StatementModel
{
    public string IP { get; set; }

    public string Whois { get; set; }

    public string Login { get; set; }

    [IgnoreStatement]
    public OrganizationUser User { get; set; }

    [Statement(PropertyName = "Location")]
    public IPGeolocationData Location { get; set; }
}
