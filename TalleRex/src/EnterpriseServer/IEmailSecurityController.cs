/*
 * Declares the email-security contract for domains and mailboxes. It reads and updates protection
 * per domain and per mailbox for each mailbox account type it accepts. It fills caller-supplied
 * paged results or DataTables with security status. It also issues auth tickets by role, manages
 * email-security routes, turns daily journal emails and recipient protection reports on or off,
 * and counts quota use per package.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using TalleRex.Core.Common.Common;
using TalleRex.Core.Common.Common.Security;
using TalleRex.Core.Common.Database;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Interfaces;
using TalleRex.Core.Common.Providers;
using TalleRex.Core.Common.Providers.Attributes;
using TalleRex.Core.Common.Protocols;
using TalleRex.Core.Common.Providers.Base.EmailSecurity;
using TalleRex.Core.Common.Providers.Base.Mail;
using TalleRex.Core.Common.Providers.Base.Package;
using TalleRex.Core.Common.Providers.Base.Service;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.EmailSecurity;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Utils;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Business;
using TalleRex.CoreEnterpriseServer.Base.Quotas;
using TalleRex.CoreEnterpriseServer.Base.DomainRegistrar;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.MicrosoftDomain;

namespace TalleRex.EnterpriseServer
{
    public interface IEmailSecurityController
    {
        /// <summary>
        /// Returns the email-security server proxy for a service, the kind of object one
        /// GetEmailSecurityQuotaUsedValue overload takes.
        /// </summary>
        TalleRex.CoreEsToServerProxy.Proxy.EmailSecurity GetServer(int serviceId);
        ExternalFQDN GetEmailSecurityServiceMXRecord(int packageId);
        bool IsDomainEmailSecurityEnabled(int packageId, string domain);
        /// <summary>
        /// Writes domain information into the DataTable passed in instead of returning data.
        /// </summary>
        void GetDomainsInfo(int packageId, DataTable t);
        int UpdateDomain(DomainInfo domain);
        void DeleteDomain(DomainInfo domain);
        /// <summary>
        /// Fills the DomainInfo passed in; the overload below also takes a list of routes.
        /// </summary>
        void GetDomainInfo(DomainInfo domain);

        void GetDomainInfo(DomainInfo domain,
            List<EmailSecurityRoute> emailSecurityRoutes);
        bool IsEmailSecurityEnabled(int packageId, string mailboxEmailAddress);
        void GetMailboxInfo(int packageId, ExchangeAccount account, ExchangeMailbox mailbox);
        void GetMailboxInfo(int packageId, MailAccount account);
        /// <summary>
        /// Each mailbox type has its own UpdateMailbox overload returning an int. This one and the
        /// ExchangeAccount one take a security flag, while the MailAccount overload does not.
        /// </summary>
        int UpdateMailbox(int packageId, TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount account,
            bool security);
        int UpdateMailbox(int packageId, ExchangeAccount account, bool security);
        int UpdateMailbox(int packageId, MailAccount account);
        void DeleteMailbox(int packageId, ExchangeAccount account);
        void DeleteMailbox(int packageId, string account);
        /// <summary>
        /// The paged result object is filled in place, and the call returns void.
        /// </summary>
        void GetMailboxesInfo(int itemId, int packageId, TalleRex.Core.Common.HostedSolution.ExchangeAccountsPaged result);
        void GetExchangeOnlineMailboxesInfo(int itemId, int packageId, TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged result);
  
        /// <summary>
        /// primaryEmailAddresses maps int keys to the email addresses used for the report rows.
        /// </summary>
        List<EmailSecurityMailboxData> GetMailboxesInfoReport(int itemId, int packageId,
            Dictionary<int, string> primaryEmailAddresses);
        void GetMailboxesInfo(int packageId, DataTable t);
        EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id);
        int SetEmailSecurityRoute(EmailSecurityRoute route);
        EmailSecurityResult CheckUseEmailSecurityRoute(int id);
        EmailSecurityResult DeleteEmailSecurityRoute(int id);
        /// <summary>
        /// Sits beside GetEmailSecurityRoute with the same int ID and return type, under a separate
        /// Internal name.
        /// </summary>
        EmailSecurityRoute GetEmailSecurityRouteInternal(int id);
        EmailSecurityRoute GetEmailSecurityRoute(int id);
        /// <summary>
        /// includeSystemLevel sets whether system-level routes are listed along with the user's
        /// own.
        /// </summary>
        List<EmailSecurityRoute> GetEmailSecurityRoutes(int UserID, bool includeSystemLevel);
        List<EmailSecurityRoute> GetEmailSecurityRoutesByPackageId(int packageId);
        /// <summary>
        /// Turns on daily journal email for one mailbox at the given report frequency, returning an
        /// int.
        /// </summary>
        int EnableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress,
            EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        int DisableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress);
        EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int packageId,
            string mailboxEmailAddress);
        bool IsDailyJournalEmailEnabled(int itemId, int packageId, string mailboxEmailAddress);
        /// <summary>
        /// Unlike IsDailyJournalEmailEnabled, this one takes no packageId and is named as checking
        /// only the database.
        /// </summary>
        bool IsDailyJournalEmailEnabledDbCheckOnly(int itemId, string mailboxEmailAddress);
        bool IsDailyJournalEmailsSettingsEnabled(int packageId);
        /// <summary>
        /// Gives the package-level frequency, the same enum EnableDailyJournalEmail takes.
        /// </summary>
        EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId);

        /// <summary>
        /// Takes a server proxy already obtained, for example from GetServer, while the overload
        /// below takes only the packageId.
        /// </summary>
        int GetEmailSecurityQuotaUsedValue(TalleRex.CoreEsToServerProxy.Proxy.EmailSecurity server, int packageId);
        int GetEmailSecurityQuotaUsedValue(int packageId);
        int GetDailyJournalEmailQuotaUsedValue(int packageId);
    }
}
