/*
 * Mail model for one domain's details. It pairs a user under 'user' with a DomainInformationItem
 * under 'Domain', which holds the name, expiration date, registrar and a notification flag, all as
 * strings.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DomainInformationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "Domain")]
        public DomainInformationItem Domain { get; set; }
    }

    public class DomainInformationItem
    {
        public string DomainName { get; set; }
        public string ExpirationDate { get; set; }
        public string Registrar { get; set; }
        public string IsDisableExpirationNotifications { get; set; }
    }
}
#pragma warning restore 1591
