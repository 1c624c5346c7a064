/*
 * Template model that passes a user to the template as "user" and one domain record as "Domain".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class DomainInformationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "Domain")]
        public DomainInformationItem Domain { get; set; }
    }

    /// <summary>
    /// Domain record with a name and a registrar; its expiration date and its auto-renew and
    /// notification flags are kept as strings, not as dates or booleans.
    /// </summary>
    public class DomainInformationItem
    {
        public string DomainName { get; set; }

        public string ExpirationDate { get; set; }

        public string Registrar { get; set; }

        public string AutoRenewEnabled { get; set; }

        public string IsNotificationDisabled { get; set; }
    }
}
