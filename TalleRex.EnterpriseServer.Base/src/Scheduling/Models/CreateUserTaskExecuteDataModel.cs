/*
 * Carries every input of a create-user task as one serializable object: identity and contact
 * fields, mailbox and archive options, and group, SharePoint, Microsoft 365 and Exchange Online
 * memberships. It also holds remote AD, personal folder, RDS, licensing and compliance settings.
 * The constructor fills seven collections with empty lists and the three delegation arrays start
 * empty, so a fresh instance can be filled field by field. Two read-only properties derive facts
 * from those collections: whether Exchange Online distribution lists are needed and whether any
 * mailbox delegation was requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    /// <summary>
    /// Serializable lets runtime serialization store every field, including the lists, so the types
    /// held in them must be serializable as well.
    /// </summary>
    [Serializable]
    public class CreateUserTaskExecuteDataModel
    {
        /// <summary>
        /// Creates empty lists for Groups, OnlineGroups, ExchangeOnlineGroups,
        /// NewRemoteAdMappedUsers, RdsCollections, Microsoft365Groups and SharePointPermissions.
        /// ThirdPartyLicenses, IntuneOrgApps, OfferIds, AdditionalEmails and
        /// UserRolesExcludedIssueKeys are not set here and start null.
        /// </summary>
        public CreateUserTaskExecuteDataModel()
        {
            Groups = new List<CreateUserTaskGroupsDataModel>();
            NewRemoteAdMappedUsers = new List<RemoteAdUser>();
            OnlineGroups = new List<CreateUserTaskGroupsDataModel>();
            RdsCollections = new List<RdsCollection>();
            Microsoft365Groups = new List<Microsoft365Group>();
            SharePointPermissions = new List<SiteListPermission>();
            // IsExchangeOnlineDistributionListsRequired reads OnlineGroups and
            // ExchangeOnlineGroups directly, so both must stay non-null; assigning null to either
            // makes reading that property throw.
            ExchangeOnlineGroups = new List<CreateUserTaskExchangeOnlineGroup>();
        }

        public int PackageId { get; set; }
        public int ItemId { get; set; }
        public int AccountId { get; set; }
        public bool IsO365User { get; set; }
        public bool IsExchangeOnlineAvailable { get; set; }
        public int CreatedBy { get; set; }

        public bool IsO365UserMailbox { get; set; }
        public string DisplayName { get; set; }
        public string Photo { get; set; }
        public string AccountName { get; set; }
        public string DomainName { get; set; }
        public string PasswordString { get; set; }
        public string AlternateEmail { get; set; }
        public string SubscruberNumber { get; set; }
        /// <summary>
        /// The three delegation arrays start empty rather than null, and HasMailboxDelegation also
        /// treats a null array as empty.
        /// </summary>
        public string[] FullAccessUsers { get; set; } = Array.Empty<string>();
        public string[] SendAsUsers { get; set; } = Array.Empty<string>();
        public string[] SendOnBehalfUsers { get; set; } = Array.Empty<string>();
        public bool IsSendWelcomeUserLetter { get; set; }
        public string SendWelcomeUserEmail { get; set; }
        public string TwoFactorProvider { get; set; }
        public bool IsMailboxUser { get; set; }
        public ExchangeAccountType AccountType { get; set; }
        public bool IsSendEmailSetupInstructions { get; set; }
        public string SendEmailSetupInstructions { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Both plan ids are nullable, so an unset plan stays distinguishable from plan id 0.
        /// </summary>
        public int? MailboxPlanId { get; set; }
        public int? ArchivingMailboxPlanId { get; set; }
        public bool EnableArchiving { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public ImportInfo ImportInfo { get; set; }
        /// <summary>
        /// Pairs an int with a JournalingRuleScope in one value; the property stays null until
        /// assigned.
        /// </summary>
        public Tuple<int, JournalingRuleScope> JournalingRule { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Initials { get; set; }
        public string BusinessPhone { get; set; }
        public string Extension1 { get; set; }
        public string Extension2 { get; set; }
        public string FaxPhone { get; set; }
        public string MobilePhone { get; set; }
        public bool IsUserMustChangePassword { get; set; }
        public bool IsPasswordNeverExpire { get; set; }
        public bool IsExcludeFromUsersWithoutManagerReport { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string JobTitle { get; set; }
        public string Company { get; set; }
        public string Department { get; set; }
        public string Office { get; set; }
        public string Manager { get; set; }
        public string HomePhone { get; set; }
        public string Pager { get; set; }
        public string WebPage { get; set; }
        public string Notes { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
        public string Custom6 { get; set; }
        public string Custom7 { get; set; }
        public string Custom8 { get; set; }
        public string Custom9 { get; set; }
        public string Custom10 { get; set; }
        public int ServiceLevel { get; set; }
        public bool Vip { get; set; }
        public int Location { get; set; }
        public string DirectPhone { get; set; }
        public int? EmailSignatureId { get; set; }
        public int? ReplySignatureId { get; set; }
        public bool BlockLocalSignatures { get; set; }
        public int? DisclaimerId { get; set; }
        /// <summary>
        /// Each entry is an account type plus a group name, and OnlineGroups uses the same entry
        /// type.
        /// </summary>
        public List<CreateUserTaskGroupsDataModel> Groups { get; set; }
        public List<SiteListPermission> SharePointPermissions { get; set; }
        public List<Microsoft365Group> Microsoft365Groups { get; set; }

        public bool IsRemoteAdAllowed { get; set; }
        public int? CreateInRemoteAdDeviceId { get; set; }
        public List<RemoteAdUser> NewRemoteAdMappedUsers { get; set; }
        public bool IsSendPasswordRequestEmail { get; set; }
        public bool IsSendPasswordRequestMobile { get; set; }
        public string SendPasswordRequestMobile { get; set; }
        public string[] OfferIds { get; set; }
        public List<CreateUserTaskGroupsDataModel> OnlineGroups { get; set; }
        public List<ConnectorProvisionSelection> ThirdPartyLicenses { get; set; }
        public bool SkypeFBUserChecked { get; set; }
        public bool IsNeedSetPersonalFolder { get; set; }
        public string PersonalFolderName { get; set; }
        public string DriverLetter { get; set; }
        public decimal PersonalFolderSize { get; set; }
        public bool CreateQuotaSoft { get; set; }
        public string AssignToSharedFolder { get; set; }
        public string SharedFolderAccessType { get; set; }
        public List<RdsCollection> RdsCollections { get; set; }
        public bool EnableEmailSecurity { get; set; }
        public bool EnableDailyJournalEmail { get; set; }
        public EmailSecurityRecipientProtectionReportFrequencyEnum EmailProtectionReportFrequency { get; set; }
        public List<int> IntuneOrgApps { get; set; }
        public bool IsExchangeOnlineUser { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public List<CreateUserTaskExchangeOnlineGroup> ExchangeOnlineGroups { get; set; }
        /// <summary>
        /// Kept apart from AccountType, so the Exchange Online account can carry a different
        /// ExchangeAccountType from the one in AccountType.
        /// </summary>
        public ExchangeAccountType ExchangeOnlineAccountType { get; set; }
        /// <summary>
        /// Computed on every read and has no backing field. Example: OnlineGroups holding only
        /// non-DistributionList entries plus two ExchangeOnlineGroups entries gives true, while
        /// both lists empty gives false.
        /// </summary>
        public bool IsExchangeOnlineDistributionListsRequired => OnlineGroups.Any(g => g.AccountType == ExchangeAccountType.DistributionList) || ExchangeOnlineGroups.Count > 0;
        /// <summary>
        /// True when any of the three arrays has at least one entry. A null array counts as empty
        /// because ?.Length yields null, and null &gt; 0 is false.
        /// </summary>
        public bool HasMailboxDelegation => FullAccessUsers?.Length > 0 || SendAsUsers?.Length > 0 || SendOnBehalfUsers?.Length > 0;
        /// <summary>
        /// ExcludeFromMFACompliance travels with a reason text and the nullable
        /// ExclusionReasonMFAComplianceUpdatedBy int.
        /// </summary>
        public bool ExcludeFromMFACompliance { get; set; }
        public string ExclusionReasonMFACompliance { get; set; }
        public int? ExclusionReasonMFAComplianceUpdatedBy { get; set; }
        public bool ExcludeFromBlockLegacyAuthentication { get; set; }
        public bool IgnoreOversizedMailboxCondition { get; set; }
        public bool AutoRenewPassword { get; set; }
        public bool SavePasswordToVault { get; set; }
        public bool ExcludedFromUiReport { get; set; }
        public bool ExcludeFromMailchimpSync { get; set; }
        public bool IsCreateMailboxMode { get; set; }
        public string[] AdditionalEmails { get; set; }
        public string ExternalEmail { get; set; }
        /// <summary>
        /// Nullable, so an unset activation date stays apart from any real DateTime.
        /// </summary>
        public DateTime? ScheduledActivationDate { get; set; }
        public bool ApplyUserRolesAfterCreate { get; set; }
        public string[] UserRolesExcludedIssueKeys { get; set; }
        // The create-user form's: the address the password request goes to (beside SendPasswordRequestMobile), the user
        // the form acts for, and the Skype for Business plan the new user gets.
        public string SendPasswordRequestEmail { get; set; }
        public TalleRex.EnterpriseServer.Base.Users.UserInfo SelectedUser { get; set; }
        public int LyncUserPlanId { get; set; }
    }
}
