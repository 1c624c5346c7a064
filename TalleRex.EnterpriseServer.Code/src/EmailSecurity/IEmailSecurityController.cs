/*
 * Declares the email security controller contract. It covers connection testing and service
 * proxies, MX and domain state, and enabling, updating and deleting mailbox protection across
 * Exchange, Exchange Online and mail accounts. It also covers routes, daily journal emails and
 * recipient protection reports, quota usage, alias and primary-address sync, domain allow and
 * block lists, mail log search, and an MX check against a route. Calls are keyed by packageId, by
 * an itemId together with packageId, or, for routes, by the route's own id.
 */
extern alias hz;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using System.Collections.Generic;
using System.Security.Cryptography;
using TalleRex.Providers.Base.EmailSecurity;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.HostedSolution;
using hz::TalleRex.Providers.HostedSolution;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.Mail;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    public interface IEmailSecurityController
    {
        /// <summary>
        /// useExistingPassword defaults to false, so callers that pass no flag have the given
        /// password used.
        /// </summary>
        bool TestConnection(int serviceId, string schema, string url, string user, string password, bool useExistingPassword = false);

        bool EmailSecurityResourceGroupDisabled(int packageId);

        Core.Server.Client.EmailSecurityProxy GetServer(int serviceId);

        ExternalFQDN GetEmailSecurityServiceMXRecord(int packageId);
        bool IsDomainEmailSecurityEnabled(int packageId, string domain);

        /// <summary>
        /// Returns nothing and takes a DataTable, so results reach the caller only through the
        /// table it supplies; GetMailboxesInfo with a DataTable follows the same shape.
        /// </summary>
        void GetDomainsInfo(int packageId, DataTable t);

        int UpdateDomain(TalleRex.EnterpriseServer.Base.Servers.DomainInfo domain);

        void DeleteDomain(TalleRex.EnterpriseServer.Base.Servers.DomainInfo domain);

        /// <summary>
        /// Void with a DomainInfo argument; the overload below also takes the route list, so routes
        /// already loaded can be passed in.
        /// </summary>
        void GetDomainInfo(TalleRex.EnterpriseServer.Base.Servers.DomainInfo domain);

        void GetDomainInfo(TalleRex.EnterpriseServer.Base.Servers.DomainInfo domain, List<EmailSecurityRoute> emailSecurityRoutes);

        bool IsEmailSecurityEnabled(int packageId, string mailboxEmailAddress);

        void GetMailboxInfo(int packageId, ExchangeAccount account, ExchangeMailbox mailbox);

        void GetMailboxInfo(int packageId, MailAccount account);

        /// <summary>
        /// Three UpdateMailbox overloads cover Exchange Online, Exchange and mail accounts; the
        /// first two carry a security flag, and each returns an int.
        /// </summary>
        int UpdateMailbox(int packageId, ExchangeOnlineAccount account, bool security);

        int UpdateMailbox(int packageId, ExchangeAccount account, bool security);

        int UpdateMailbox(int packageId, MailAccount account);

        void DeleteMailbox(int packageId, ExchangeAccount account);

        void DeleteMailbox(int packageId, string account);

        /// <summary>
        /// Fills the paged result object passed in rather than returning one; the Exchange Online
        /// variant does the same.
        /// </summary>
        void GetMailboxesInfo(int itemId, int packageId, ExchangeAccountsPaged result);

        void GetExchangeOnlineMailboxesInfo(int itemId, int packageId, ExchangeOnlineMailboxesPaged result);

        bool MailboxEmailSecurityEnabled(int itemId, int packageId, string emailAddress);

        bool MailboxDailyJournalEmailEnabled(int itemId, int packageId, string emailAddress);

        List<EmailSecurityMailboxData> GetMailboxesInfoReport(int itemId, int packageId, Dictionary<int, string> primaryEmailAddresses);

        void GetMailboxesInfo(int packageId, DataTable t);

        EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id);

        int SetEmailSecurityRoute(EmailSecurityRoute route);

        EmailSecurityResult CheckUseEmailSecurityRoute(int id);

        EmailSecurityResult DeleteEmailSecurityRoute(int id);

        EmailSecurityRoute GetEmailSecurityRouteInternal(int id);

        EmailSecurityRoute GetEmailSecurityRoute(int id);

        /// <summary>
        /// includeSystemLevel decides whether system-level routes join the user's own list.
        /// </summary>
        List<EmailSecurityRoute> GetEmailSecurityRoutes(int UserID, bool includeSystemLevel);

        List<EmailSecurityRoute> GetEmailSecurityRoutesByPackageId(int packageId);

        int EnableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress, EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        int DisableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress);

        EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int packageId, string mailboxEmailAddress);

        bool IsDailyJournalEmailEnabled(int itemId, int packageId, string mailboxEmailAddress);

        /// <summary>
        /// Takes no packageId, unlike IsDailyJournalEmailEnabled, which also needs a packageId.
        /// </summary>
        bool IsDailyJournalEmailEnabledDbCheckOnly(int itemId, string mailboxEmailAddress);

        bool IsDailyJournalEmailsSettingsEnabled(int packageId);

        EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId);
        /// <summary>
        /// One overload takes an EmailSecurityProxy the caller already holds, such as one from
        /// GetServer; the other takes only the package id.
        /// </summary>
        int GetEmailSecurityQuotaUsedValue(Core.Server.Client.EmailSecurityProxy server, int packageId);

        int GetEmailSecurityQuotaUsedValue(int packageId);

        /// <summary>
        /// Because the exclusions are a params array, the method can be called with none, which
        /// passes an empty array.
        /// </summary>
        int GetDailyJournalEmailQuotaUsedValue(int packageId, params string[] excludedPrimaryEmailAddresses);

        /// <summary>
        /// aliasToRemove is optional and defaults to null.
        /// </summary>
        void SyncEmailSecurityForEmailAlias(int packageId, int itemId, string primaryEmail, List<string> aliases, List<string> aliasToRemove = null);
        List<EmailSecurityEmailAlias> GetEmailAliases(int packageId, string domain);
        EmailSecurityDomainLists GetDomainLists(int packageId, string domain);
        EmailSecurityResult ChangeDomainListEntry(int packageId, string domain, EmailSecurityListType listType, string address, bool add);
        EmailSecurityMailLogResult SearchMailLog(int packageId, EmailSecurityMailLogQuery query);
        void AddEmailAlias(int packageId, string domain, string primaryEmail, string emailAlias);
        void RemoveEmailAlias(int packageId, string domain, string primaryEmail, string emailAlias);
        void SyncEmailSecuritySettingsPrimaryEmailChanged(int packageId, int itemId, string oldPrimaryEmail, string newPrimaryEmail);

        /// <summary>
        /// Checks the domain's MX against the attached email security route and
        /// returns whether it exists together with a status text.
        /// </summary>
        (bool Exists, string Status) CheckDomainMx(
            ExternalFQDN domainMx,
            EmailSecurityRoute attachedEmailRoute,
            ExternalFQDN externalFQDN);
    }
}
