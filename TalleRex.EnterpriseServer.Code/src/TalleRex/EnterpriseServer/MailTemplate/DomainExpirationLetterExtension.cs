/*
 * Builds the mail model for a domain expiration notice from two domain sets: domains with
 * expiration data and domains reported as non-existent. Both sets become display rows that carry
 * customer names and optional self-service links, and each set gets its own sort order. Customer
 * details come from the domainUsers map keyed by each domain's PackageId. Both lists are always
 * built; the IncludeNonExistenDomains flag is passed on to the model for the template to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public class DomainExpirationLetterExtension
    {
        public static DomainExpirationLetter GetModel(UserInfo user, IEnumerable<DomainInfo> domains, Dictionary<int, UserInfo> domainUsers, IEnumerable<DomainInfo> nonExistenDomains,
            bool includeNonExistenDomains, bool buildCustomerLinks, string webPortalUrl, int ownerUserId)
        {
            // Expiration is shown as text but sorted by ExpirationDateOrdering, which keeps the
            // real date. Because of that, domains shown as "Expired" still sort chronologically,
            // oldest first, and rows with the same date are then ordered by customer and domain
            // name.
            var domainItems = domains.Select(x => new DomainItem()
            {
                DomainName = x.DomainName,
                ExpirationDate = x.ExpirationDate < DateTime.Now ? "Expired" : x.ExpirationDate.ToString(),
                ExpirationDateOrdering = x.ExpirationDate,
                Registrar = x.RegistrarName,
                Customer = $"{domainUsers[x.PackageId].FirstName} {domainUsers[x.PackageId].LastName}",
                AutoRenewEnabled = x.IsAutoRenew ? "Yes" : "No",
                LocalRegistration = x.IsLocalRegistration ? "Yes" : "No",
                LinkDomainIsOnAutoRenew = buildCustomerLinks && !string.IsNullOrWhiteSpace(webPortalUrl) ? ServerController.GenerateDomainAccessTokenLink(webPortalUrl, ownerUserId, domainUsers[x.PackageId].Id, x.DomainId, DomainAccessTokenTypeEnum.DomainIsOnAutoRenew) : string.Empty,
                LinkNoLongerAutoRenewLetItExpire = buildCustomerLinks ? ServerController.GenerateDomainAccessTokenLink(webPortalUrl, ownerUserId, domainUsers[x.PackageId].Id, x.DomainId, DomainAccessTokenTypeEnum.NoLongerAutoRenewLetItExpire) : string.Empty
            })
                .OrderBy(x => x.ExpirationDateOrdering)
                .ThenBy(x => x.Customer)
                .ThenBy(x => x.DomainName).ToList();

            // Non-existent domains have no expiration date or registrar to show, so these rows are
            // sorted only by customer name, then by domain name.
            var notExistingDomains = nonExistenDomains
                .Select(x => new DomainItem()
                {
                    DomainName = x.DomainName,
                    Customer = $"{domainUsers[x.PackageId].FirstName} {domainUsers[x.PackageId].LastName}",
                    AutoRenewEnabled = x.IsAutoRenew ? "Yes" : "No",
                    LocalRegistration = x.IsLocalRegistration ? "Yes" : "No",
                    LinkDomainIsOnAutoRenew = buildCustomerLinks && !string.IsNullOrWhiteSpace(webPortalUrl) ? ServerController.GenerateDomainAccessTokenLink(webPortalUrl, ownerUserId, domainUsers[x.PackageId].Id, x.DomainId, DomainAccessTokenTypeEnum.DomainIsOnAutoRenew) : string.Empty,
                    LinkNoLongerAutoRenewLetItExpire = buildCustomerLinks ? ServerController.GenerateDomainAccessTokenLink(webPortalUrl, ownerUserId, domainUsers[x.PackageId].Id, x.DomainId, DomainAccessTokenTypeEnum.NoLongerAutoRenewLetItExpire) : string.Empty
                })
                .OrderBy(x => x.Customer)
                .ThenBy(x => x.DomainName).ToList();

            var model = new DomainExpirationLetter()
            {
                User = user,
                Domains = domainItems,
                NonExistenDomains = notExistingDomains,
                IncludeNonExistenDomains = includeNonExistenDomains
            };
            return model;
        }
    }
}
