/*
 * Mail template model for a login: IP, whois text, login name and geolocation tagged "Location".
 * The User property is marked to be left out of the statements.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class WebDevLoginMessage : StatementModel
    {
        public string IP { get; set; }
        public string Whois { get; set; }
        public string Login { get; set; }
        [IgnoreStatement]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "Location")]
        public IPGeolocationData Location { get; set; }

    }
}
