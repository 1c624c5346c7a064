/*
 * Flattens a domain record into text fields for the domain-information mail and pairs them with
 * the recipient user.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class DomainInfoLetterExtension
    {
        public static DomainInformationLetter GetModel(UserInfo user, DomainInfo domain)
        {
            // Every field becomes text: a missing expiration date shows as an empty string, and
            // the notification switch as "Yes" or "No", so true gives "Yes".
            var domainInformation = new DomainInformationItem
            {
                DomainName = domain.DomainName,
                ExpirationDate = domain.ExpirationDate == null ? string.Empty : domain.ExpirationDate.ToString(),
                Registrar = domain.RegistrarName,
                IsDisableExpirationNotifications = domain.IsDisableExpirationNotifications ? "Yes" : "No"
            };
            return new DomainInformationLetter
            {
                User = user,
                Domain = domainInformation
            };
        }
    }
}
