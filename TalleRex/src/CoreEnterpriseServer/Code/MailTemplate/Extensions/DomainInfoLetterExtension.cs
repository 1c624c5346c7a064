/*
 * Copies a user and a domain's details into a domain information letter model. A missing
 * expiration date becomes an empty string, and the auto-renew and expiration-notification flags
 * become "Yes" or "No".
 */
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
    public class DomainInfoLetterExtension
    {
        public static DomainInformationLetter GetModel(UserInfo user, DomainInfo domain)
        {
            var model = new DomainInformationLetter
            {
                User = user,
                Domain = new DomainInformationItem
                {
                    DomainName = domain.DomainName,
                    ExpirationDate = domain.ExpirationDate == null ? string.Empty : domain.ExpirationDate.ToString(),
                    Registrar = domain.RegistrarName,
                    AutoRenewEnabled = domain.IsAutoRenew ? "Yes" : "No",
                    IsNotificationDisabled = domain.IsExpirationDisabled ? "Yes" : "No"
                }
            };

            return model;
        }
    }
}
