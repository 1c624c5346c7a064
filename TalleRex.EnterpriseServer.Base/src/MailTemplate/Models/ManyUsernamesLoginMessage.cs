/*
 * Letter data for a login from one IP that used several user names: the IP, whois text, the names
 * joined in one string, the user and the geolocation. User is marked IgnoreStatement.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class ManyUsernamesLoginMessage : StatementModel
{
    public string IP { get; set; }

    public string Whois { get; set; }

    public string LoginNames { get; set; }

    [IgnoreStatement]
    public UserInfo User { get; set; }

    [Statement(PropertyName = "Location")]
    public IPGeolocationData Location { get; set; }

}
