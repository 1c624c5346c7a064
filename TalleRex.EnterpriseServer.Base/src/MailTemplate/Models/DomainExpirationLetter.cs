/*
 * Mail model for domain expiration notices. It holds a user, three collections of DomainItem rows
 * (domains, nonexistent domains, and domains with invalid DNS results), each looped under the same
 * variable name 'Domain', and two booleans that say whether the optional sections apply. None of
 * the collections is initialized, so each is null until set.
 */
using System;
using System.Collections.Generic;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DomainExpirationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "Domain")]
        public List<DomainItem> Domains { get; set; }

        [ForeachStatement(Variable = "Domain")]
        public List<DomainItem> NonExistenDomains { get; set; }

        public bool IncludeNonExistenDomains { get; set; }

        public bool IncludeEnabledDomainsWithIncorrectNameServers { get; set; }

        [ForeachStatement(Variable = "Domain")]
        public IEnumerable<DomainItem> DomainsWithInvalidDnsResult { get; set; }
    }

    public class DomainItem
    {
        public string DomainName { get; set; }
        public string ExpirationDate { get; set; }
        /// <summary>
        /// Nullable typed counterpart of the text ExpirationDate, which cannot be compared as a
        /// date.
        /// </summary>
        public DateTime? ExpirationDateOrdering { get; set; }
        public string Registrar { get; set; }
        public string Customer { get; set; }
        public string IsDisableExpirationNotifications { get; set; }
        public string LocalRegistration { get; set; }
        public string LinkDomainIsDisableExpirationNotifications { get; set; }
        public string LinkNoLongerAutoRenewLetItExpire { get; set; }
    }
}
#pragma warning restore 1591
