using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.EmailSecurity
{
    /// <summary>
    /// EmailSecurityListType
    /// </summary>
    [Serializable]
    public enum EmailSecurityListType : int
    {
        /// <summary>
        /// Values are pinned explicitly because the enum is serializable; stored or transmitted
        /// numbers must keep their meaning, so new list types go at the end with new numbers.
        /// </summary>
        SenderAllow = 0,
        SenderBlock = 1,
        RecipientAllow = 2,
        RecipientBlock = 3
    }

    /// <summary>
    /// EmailSecurityRecipientProtectionReportConstants
    /// </summary>
    public static class EmailSecurityRecipientProtectionReportConstants
    {
        /// <summary>
        /// Used when a recipient protection report is set up without an explicit language.
        /// </summary>
        public const string DefaultLanguageCode = "en";
        /// <summary>
        /// Template name used when no domain-specific protection report template is chosen.
        /// </summary>
        public const string DefaultReportTemplate = "Generic";
        /// <summary>
        /// Daily is the fallback frequency, matching the "EnableDaily" naming of the report setup
        /// call on the interface.
        /// </summary>
        public const EmailSecurityRecipientProtectionReportFrequencyEnum DefaultFrequency = EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;

        public static class ReportFormat
        {
            /// <summary>
            /// Lowercase format tokens passed as the value of the Format service setting.
            /// </summary>
            public const string Html = "html";
            public const string Pdf = "pdf";
        }

        /// <summary>
        /// Keys are lowercase strings sent as service setting names; their spelling must match what
        /// the filtering service expects, so they are not to be corrected or reformatted.
        /// </summary>
        public static class ServiceSettings
        {
            public const string EnableDailyJournalEmails = "enabledailyjournalemails";
            public const string Language = "language";
            public const string Format = "format";
            /// <summary>
            /// The key spelling is kept exactly as written because it is matched as a literal
            /// setting name.
            /// </summary>
            public const string IncludeExtraSpamTable = "includeetraspamtable";
            public const string Frequency = "frequency";
        }
    }

    /// <summary>
    /// EmailSecurityRecipientProtectionReportFrequencyEnum
    /// </summary>
    public enum EmailSecurityRecipientProtectionReportFrequencyEnum : int
    {
        /// <summary>
        /// Numeric values double as the report interval in days: Daily is 1 and Weekly is 7, while
        /// Disabled is 0 meaning no schedule. Changing a value changes the interval it implies.
        /// </summary>
        Disabled = 0,
        Daily = 1,
        Weekly = 7,
        // No frequency set: the organization takes the default.
        NA = -1
    }

    /// <summary>
    /// EmailSecurityStatus
    /// </summary>
    [Serializable]
    public enum EmailSecurityStatus : int
    {
        /// <summary>
        /// Explicit numbers keep serialized results stable; Success is 0 so a default-initialized
        /// status reads as success unless set otherwise.
        /// </summary>
        Success = 0,
        Error = 1,
        AlreadyExists = 2,
        NotFound = 3,
        /// <summary>
        /// None sits between NotFound and PermissionsError; callers comparing by number rely on
        /// this order, so new members are appended.
        /// </summary>
        None = 4,
        PermissionsError = 5,
        Warning = 6,
        Unauthorized = 7,
        PartialSuccess = 8,
        // Names EmailSecurityController gives: a benign add (the entry is there), a missing entry, no change needed,
        // and too few journal-recipient licences.
        OK = Success,
        NotAdded = AlreadyExists,
        NonExistent = NotFound,
        NotChanged = 9,
        NotEnoughJournalRecipientLicense = 10
    }

    /// <summary>
    /// EmailSecurityUserRole
    /// </summary>
    public enum EmailSecurityUserRole : int
    {
        /// <summary>
        /// Lowercase member names are kept because their names may be used as role strings;
        /// renaming them changes that text.
        /// </summary>
        domain = 0,
        email = 1,
        UserDomain = domain,
        // Names EmailSecurityController gives the two roles; a mailbox is an email user.
        Domain = domain,
        Email = email,
        Mailbox = email
    }

    /// <summary>
    /// EmailSecurity
    /// </summary>
    public interface IEmailSecurity
    {
        /// <summary>
        /// TestConnection
        /// </summary>
        /// <param name="url"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="schema"></param>
        bool TestConnection(string schema, string url, string user, string password);

        /// <summary>
        /// AddDomain
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="password"></param>
        EmailSecurityResult AddDomain(string domain, string password, string email, string[] destinations);

        /// <summary>
        /// DeleteDomain 
        /// </summary>
        /// <param name="domain"></param>
        EmailSecurityResult DeleteDomain(string domain);

        /// <summary>
        /// AddEmail 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="domain"></param>
        /// <param name="password"></param>
        EmailSecurityResult AddEmail(string name, string domain, string password);

        /// <summary>
        /// DeleteEmail
        /// </summary>
        /// <param name="email"></param>
        EmailSecurityResult DeleteEmail(string email);

        /// <summary>
        /// SetDomainUserPassword 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        EmailSecurityResult SetDomainUserPassword(string name, string password);

        /// <summary>
        /// SetDomainDestinations 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="destinations"></param>
        EmailSecurityResult SetDomainDestinations(string name, string[] destinations);

        /// <summary>
        /// GetDomainDestinations
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string[] GetDomainDestinations(string name);
        
        /// <summary>
        /// SetDomainAdminContact 
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="email"></param>
        EmailSecurityResult SetDomainAdminContact(string domain, string email);

        /// <summary>
        /// GetDomainAdminContact
        /// </summary>
        /// <param name="domain"></param>
        EmailSecurityResult GetDomainAdminContact(string domain);

        /// <summary>
        /// SetDomainContact 
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="email"></param>
        EmailSecurityResult SetDomainContact(string domain, string email);

        /// <summary>
        /// SetDomainUser 
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="password"></param>
        /// <param name="email"></param>
        EmailSecurityResult SetDomainUser(string domain, string password, string email);

        /// <summary>
        /// GetUsers
        /// </summary>
        /// <param name="role"></param>
        /// <param name="domain"></param>
        /// <param name="filter"></param>
        EmailSecurityUser[] GetUsers(EmailSecurityUserRole role, string domain, string[] filter);

        /// <summary>
        /// GetUser 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="username"></param>
        EmailSecurityUser GetUser(int? id, string username);

        /// <summary>
        /// GetAuthticket 
        /// </summary>
        /// <param name="name"></param>
        EmailSecurityResult GetAuthticket(string name);

        /// <summary>
        /// GetDomainLists
        /// </summary>
        /// <param name="domain"></param>
        EmailSecurityDomainLists GetDomainLists(string domain);

        /// <summary>
        /// ChangeDomainListEntry 
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="listType"></param>
        /// <param name="address"></param>
        /// <param name="add"></param>
        EmailSecurityResult ChangeDomainListEntry(string domain, EmailSecurityListType listType, string address, bool add);

        /// <summary>
        /// SearchMailLog
        /// </summary>
        /// <param name="query"></param>
        EmailSecurityMailLogResult SearchMailLog(EmailSecurityMailLogQuery query);

        /// <summary>
        /// GetEmailAlias
        /// </summary>
        /// <param name="domain"></param>
        List<EmailSecurityEmailAlias> GetEmailAlias(string domain);

        /// <summary>
        /// AddEmailAlias
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="localpart"></param>
        /// <param name="alias"></param>
        EmailSecurityResult AddEmailAlias(string domain, string localpart, string alias);

        /// <summary>
        /// RemoveEmailAlias
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="localpart"></param>
        /// <param name="alias"></param>
        EmailSecurityResult RemoveEmailAlias(string domain, string localpart, string alias);


        /// <summary>
        /// EnableDailyRecipientProtectionReportWithServiceSettings
        /// </summary>
        /// <param name="domain">Domain in which it is set</param>
        /// <param name="recipient">Recipient on which it is set (to)</param>
        /// <param name="destination">Destination on which it is set (from)</param>
        /// <param name="frequency"></param>
        EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        /// <summary>
        /// DisableRecipientProtectionReport
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="recipient"></param>
        EmailSecurityResult DisableRecipientProtectionReport(string domain, string recipient);

        /// <summary>
        /// GetRecipientProtectionReport
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="recipient"></param>
        EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(string domain, string recipient);

        /// <summary>
        /// GetProtectionReportTemplate
        /// </summary>
        /// <param name="domain"></param>
        string GetProtectionReportTemplate(string domain);
    }
}
