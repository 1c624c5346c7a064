/*
 * Holds shared static state and small helpers for the bot controller. The state is two concurrent
 * dictionaries of per-key semaphores, two fifteen-minute time spans and two label dictionaries
 * that translate user-field captions. The first label table turns each caption into a compact
 * identifier, and the second turns it into a longer report column title. The static members are
 * created once, when the class is first used, and are shared by every BotController instance and
 * thread. Truncate and FormatUsageInfo are pure string helpers, and the nested classes only carry
 * data or, for CompanyNameMatcher, perform a single case-insensitive comparison.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    public partial class BotController : IBotController
    {
        /// <summary>
        /// Gives one semaphore per key, shared across all instances. The OrdinalIgnoreCase comparer
        /// makes keys that differ only in letter case, such as "Ann" and "ANN", resolve to the same
        /// semaphore.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> UserLogsDataSemaphores =
    new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Static and readonly, so this fifteen-minute span is fixed for the life of the process
        /// and is the same for every caller.
        /// </summary>
        private static readonly TimeSpan UserLogsDataCacheTtl = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Keys are captions with spaces and punctuation, and values are mostly the same words
        /// joined together. For example, "Region (State)" becomes "RegionState" and "Personal
        /// folder used space, GB" becomes "PersonalFolderUsedSpaceGB". The default comparer is
        /// ordinal and case-sensitive, so "web page" is not found. A duplicate key in this
        /// initializer makes Add throw during type initialization, which would make every later use
        /// of BotController fail.
        /// </summary>
        private static readonly Dictionary<string, string> _fieldMappingAll = new Dictionary<string, string>
{
    { "Web Page", "WebPage" },
    { "VIP Status", "VIPStatus" },
    { "User must change password at next logon (On-Premise)", "UserMustChangePasswordAtNextLogonOnPremise" },
    { "User Domain Name", "UserDomainName" },
    { "User Created (On-Premise)", "UserCreatedOnPremise" },
    { "User Created (Entra ID)", "UserCreatedEntraID" },
    { "UPN", "UPN" },
    { "Street Address", "StreetAddress" },
    { "Shared Folders READ/WRITE Access", "SharedFoldersReadWriteAccess" },
    { "Shared Folders READ ONLY Access", "SharedFoldersReadOnlyAccess" },
    { "Service Level", "ServiceLevel" },
    { "Save Password To Vault", "SavePasswordToVault" },
    { "Region (State)", "RegionState" },
    { "Primary E-mail", "PrimaryEmail" },
    { "Postal Code", "PostalCode" },
    { "Phone Number", "PhoneNumber" },
    { "Personal folder used space, GB", "PersonalFolderUsedSpaceGB" },
    { "Personal folder allocated space, GB", "PersonalFolderAllocatedSpaceGB" },
    { "Personal Folder", "PersonalFolder" },
    { "Password Never Expires (On-Premise)", "PasswordNeverExpiresOnPremise" },
    { "Password Expiration Date", "PasswordExpirationDate" },
    { "Password Age (On-Premise)", "PasswordAgeOnPremise" },
    { "Password Age (Entra ID)", "PasswordAgeEntraID" },
    { "Pager", "Pager" },
    { "On-premise Mailbox Storage Usage", "OnPremiseMailboxStorageUsage" },
    { "Office 365 Licenses", "Office365Licenses" },
    { "Office", "Office" },
    { "O365 OneDrive Space usage, MB", "O365OneDriveSpaceUsageMB" },
    { "Notes", "Notes" },
    { "Mobile Phone", "MobilePhone" },
    { "Middle Initial", "MiddleInitial" },
    { "MFA Strong Auth Methods", "MFAStrongAuthMethods" },
    { "MFA State", "MFAState" },
    { "MFA Exclusion Reason", "MFAExclusionReason" },
    { "Manager", "Manager" },
    { "Mailbox Type", "MailboxType" },
    { "M365 App Usage", "M365AppUsage" },
    { "Location Code", "LocationCode" },
    { "Location", "Location" },
    { "Last Password Change (On-Premise)", "LastPasswordChangeOnPremise" },
    { "Last Password Change (Entra ID)", "LastPasswordChangeEntraID" },
    { "Last Name", "LastName" },
    { "Last Login (On-Premise)", "LastLoginOnPremise" },
    { "Last Login (Entra ID)", "LastLoginEntraID" },
    { "Job Title", "JobTitle" },
    { "Home Phone", "HomePhone" },
    { "First Name", "FirstName" },
    { "Fax", "Fax" },
    { "External e-mail", "ExternalEmail" },
    { "Excluded from MFA Compliance", "ExcludedFromMFACompliance" },
    { "Exclude from inactivity report", "ExcludeFromInactivityReport" },
    { "Exchange Online Mailbox Usage", "ExchangeOnlineMailboxUsage" },
    { "Exchange Online Mailbox Send On Behalf", "ExchangeOnlineMailboxSendOnBehalf" },
    { "Exchange Online Mailbox Send As", "ExchangeOnlineMailboxSendAs" },
    { "Exchange Online Mailbox Litigation Storage Usage, MB", "ExchangeOnlineMailboxLitigationStorageUsageMB" },
    { "Exchange Online Retention Policy", "ExchangeOnlineRetentionPolicy" },
    { "Exchange Online Mailbox Full Access", "ExchangeOnlineMailboxFullAccess" },
    { "Exchange Online Mailbox Create Time", "ExchangeOnlineMailboxCreateTime" },
    { "Exchange Online Mailbox Contacts Access", "ExchangeOnlineMailboxContactsAccess" },
    { "Exchange Online Mailbox Calendar Access", "ExchangeOnlineMailboxCalendarAccess" },
    { "Exchange Online Archive Storage Usage, MB", "ExchangeOnlineArchiveStorageUsageMB" },
    { "Email Signature Name", "EmailSignatureName" },
    { "Email Security User Enabled", "EmailSecurityUserEnabled" },
    { "Email Reply Signature Name", "EmailReplySignatureName" },
    { "Email Protection Report Enabled", "EmailProtectionReportEnabled" },
    { "Display Name", "DisplayName" },
    { "Disable User", "DisableUser" },
    { "Disable Ticket Number", "DisableTicketNumber" },
    { "Disable Reason", "DisableReason" },
    { "Devices", "Devices" },
    { "Department", "Department" },
    { "Default sign-in method", "DefaultSignInMethod" },
    { "Custom9", "Custom9" },
    { "Custom8", "Custom8" },
    { "Custom7", "Custom7" },
    { "Custom6", "Custom6" },
    { "Custom5", "Custom5" },
    { "Custom4", "Custom4" },
    { "Custom3", "Custom3" },
    { "Custom2", "Custom2" },
    { "Custom10", "Custom10" },
    { "Custom1", "Custom1" },
    { "Country", "Country" },
    { "Company", "Company" },
    { "City", "City" },
    { "Azure Role Name", "AzureRoleName" },
    { "Azure Object ID", "AzureObjectID" },
    { "Auto-Renew Password", "AutoRenewPassword" },
    { "Alternate E-mail Address", "AlternateEmailAddress" },
    { "Active Services", "ActiveServices" },
    { "Account Number", "AccountNumber" },
    { "Account is locked out (On-Premise)", "AccountIsLockedOutOnPremise" },
    { "Account ID", "AccountID" },
};

        /// <summary>
        /// Maps the same style of caption to a longer user-report column title, such as "Display
        /// Name" to "Full name" and "Company" to "Company name". Some captions map to themselves.
        /// It has no Custom1 to Custom10 entries, so a caption found in the table above may be
        /// absent here. Lookups are again case-sensitive.
        /// </summary>
        static readonly Dictionary<string, string> _userReportFieldMapping = new Dictionary<string, string>()
        {
            { "Display Name", "Full name" },
            { "First Name", "First name" },
            { "Last Name", "Last name" },
            { "Primary E-mail", "E-mail" },
            { "UPN", "User principal name (UPN)" },
            { "Service Level", "Service level" },
            { "Disable User", "Disabled user" },
            { "VIP Status", "VIP status" },
            { "Active Services", "Active services" },
            { "Mailbox Type", "Mailbox type" },
            { "Office 365 Licenses", "Office365 licenses" },
            { "Last Login (On-Premise)", "Last login timestamp (On-Premise)" },
            { "User Created (On-Premise)", "User creation timestamp (On-Premise)" },
            { "User Created (Entra ID)", "User creation timestamp (Entra ID)" },
            { "On-premise Mailbox Storage Usage", "Mailbox storage usage (On-Premise), MB" },
            { "Exchange Online Mailbox Usage", "Mailbox storage usage (Exchange Online), MB" },
            { "Exchange Online Archive Storage Usage, MB", "Archive Mailbox storage usage (Exchange Online), MB" },
            { "Exchange Online Retention Policy", "Retention policy (Exchange Online)" },
            { "O365 OneDrive Space usage, MB", "Office365 OneDrive storage usage in MB" },
            { "Last Password Change (On-Premise)", "Last password change timestamp (On-Premise)" },
            { "Password Age (On-Premise)", "Password age (On-Premise)" },
            { "Last Password Change (Entra ID)", "Last password change timestamp (Entra ID)" },
            { "Password Age (Entra ID)", "Password age (Entra ID)" },
            { "Password Expiration Date", "Password expiration date" },
            { "Auto-Renew Password", "Enabled password auto-renew" },
            { "Save Password To Vault", "Password saved into Vault" },
            { "Location", "Account location" },
            { "Alternate E-mail Address", "Alternate e-mail" },
            { "Password Never Expires (On-Premise)", "Password never expires (On-Premise)" },
            { "User must change password at next logon (On-Premise)", "User must change password at next logon (On-Premise)" },
            { "Account is locked out (On-Premise)", "Account is locked out (On-Premise)" },
            { "Exclude from inactivity report", "Exclude from inactivity report" },
            { "Middle Initial", "Middle initial" },
            { "Account Number", "Account number" },
            { "External e-mail", "External e-mail" },
            { "Notes", "Notes" },
            { "Street Address", "Street address" },
            { "City", "City" },
            { "Country", "Country" },
            { "Region (State)", "Region (State)" },
            { "Postal Code", "Postal code" },
            { "Phone Number", "Phone number" },
            { "Mobile Phone", "Mobile phone" },
            { "Fax", "Fax" },
            { "Job Title", "Job title" },
            { "Company", "Company name" },
            { "Department", "Department name" },
            { "Office", "Office" },
            { "Manager", "Manager" },
            { "Home Phone", "Home phone" },
            { "Pager", "Pager" },
            { "Web Page", "Web page" },
            { "User Domain Name", "User account domain name" },
            { "Account ID", "Account ID" },
            { "Shared Folders READ ONLY Access", "READ ONLY access to shared folders" },
            { "Shared Folders READ/WRITE Access", "READ/WRITE access to shared folders" },
            { "Personal Folder", "User has personal folder" },
            { "Personal folder allocated space, GB", "Personal folder storage limit in GB" },
            { "Personal folder used space, GB", "Personal folder storage usage in GB" },
            { "Azure Role Name", "Azure role name" },
            { "Azure Object ID", "Azure object ID" },
            { "Email Security User Enabled", "Enabled user email security" },
            { "Email Protection Report Enabled", "Enabled email protection report" },
            { "MFA State", "MFA/2FA state" },
            { "MFA Strong Auth Method", "MFA/2FA method" },
            { "Excluded from MFA Compliance", "Is user excluded from MFA/2FA Compliance" },
            { "MFA Exclusion Reason", "Reason for MFA/2FA compliance exclusion" },
            { "Devices", "User devices list" },
            { "M365 App Usage", "Microsoft365 app usage" }
        };

        /// <summary>
        /// Follows the same pattern as the user-logs semaphores but uses a separate dictionary, so
        /// a semaphore held for a user-report key never blocks the same key in the user-logs
        /// dictionary.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> UserReportSemaphores =
            new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Equal to the user-logs span but kept in its own field, so either can change without
        /// affecting the other.
        /// </summary>
        private static readonly TimeSpan UserReportCacheTtl = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Cuts value to at most maxLength characters. Truncate("abcdef", 4) gives "abcd", while a
        /// string of maxLength or fewer characters comes back unchanged, and a zero limit gives an
        /// empty string.
        /// </summary>
        internal static string Truncate(string value, int maxLength)
        {
            // Null and empty input both end here. Null becomes an empty string, so callers never
            // get null back, and this check runs before the length test so a null value is never
            // dereferenced.
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }

            // maxLength must not be negative: for any non-empty value, a negative limit passes
            // this test and Substring throws ArgumentOutOfRangeException.
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }

            return value;
        }

        /// <summary>
        /// Builds one line per entry in the form "FunctionName: count", taking prompt tokens when
        /// isPrompt is true and completion tokens otherwise. For entries Summarize with 120 prompt
        /// and 30 completion tokens and Classify with 40 and 5, isPrompt true yields "Summarize:
        /// 120" and "Classify: 40" on two lines.
        /// </summary>
        internal static string FormatUsageInfo(List<PromptUsageInfo> usageInfos, bool isPrompt)
        {
            // A null list returns a fixed placeholder, whereas an empty list skips the loop and
            // returns an empty string.
            if (usageInfos is null) return "No Usage Info";
            var sb = new StringBuilder();

            foreach (var info in usageInfos)
            {
                sb.Append($"{info.FunctionName}: ");
                // Reads CompletionsUsage directly on each entry, so every entry in the list is
                // expected to carry it.
                sb.Append(isPrompt ? info.CompletionsUsage.PromptTokens : info.CompletionsUsage.CompletionTokens);
                sb.AppendLine();
            }

            // TrimEnd removes the line break left by the last AppendLine, along with any other
            // trailing whitespace, so the result never ends with a newline.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Pairs a user's sign-in logs, held as an array, with audit log records, held as a list.
        /// Both properties have public setters and stay null until assigned.
        /// </summary>
        private class UserLogsEmailData
        {
            public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SignInLogModel[] SignInLogs { get; set; }
            public List<TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog.AuditLogRecord> AuditLogRecords { get; set; }
        }

        /// <summary>
        /// Carries an item id, an organization user and two string arrays named for header and user
        /// data. The init-only properties can be set only in an object initializer, so a bundle
        /// cannot be changed once built.
        /// </summary>
        private sealed class UserReportBundle
        {
            public int ItemId { get; init; }
            public OrganizationUser User { get; init; }
            public string[] HeaderData { get; init; }
            public string[] UserData { get; init; }
        }

        /// <summary>
        /// Holds a company name in a public field and tests users against it. Set companyName
        /// before calling Matches, which can then be passed as a method group, for example as a
        /// predicate over UserInfo.
        /// </summary>
        private sealed class CompanyNameMatcher
        {
            public string companyName;
            /// <summary>
            /// Users with a null CompanyName never match. Otherwise the comparison is ordinal and
            /// ignores case, so "North Branch" matches "NORTH BRANCH", and a null companyName
            /// matches no user.
            /// </summary>
            internal bool Matches(UserInfo u) => u.CompanyName != null && u.CompanyName.Equals(companyName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
