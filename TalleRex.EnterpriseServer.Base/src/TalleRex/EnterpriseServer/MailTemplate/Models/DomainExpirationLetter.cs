/*
 * Feeds a domain expiration mail with the recipient, two DomainItem lists and a flag for including
 * the second list.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class DomainExpirationLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "Domain")]
        public List<DomainItem> Domains { get; set; }

        /// <summary>
        /// Shares the loop variable name Domain with Domains, so one row layout serves both lists;
        /// neither list is created here, and each stays null until set.
        /// </summary>
        [ForeachStatement(Variable = "Domain")]
        public List<DomainItem> NonExistenDomains { get; set; }

        public bool IncludeNonExistenDomains { get; set; }
    }

    public class DomainItem
    {
        public string DomainName { get; set; } 
        public string ExpirationDate { get; set; } 
        /// <summary>
        /// The only typed value in DomainItem, held next to the ExpirationDate display string;
        /// nothing here sorts by it.
        /// </summary>
        public System.DateTime? ExpirationDateOrdering { get; set; }
        public string Registrar { get; set; } 
        public string Customer { get; set; } 
        public string AutoRenewEnabled { get; set; } 
        public string LocalRegistration { get; set; }
        public string LinkDomainIsOnAutoRenew { get; set; }
        public string LinkNoLongerAutoRenewLetItExpire { get; set; }
    }
}
