using System;
using TalleRex.Providers.Base.Common;

// Organization, account, user and group of a hosted organization, as the providers, the enterprise
// server and the portal read and set them.
namespace TalleRex.Providers.Base.HostedSolution
{
    [Serializable]
    public class Organization : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        [Persistent]
        public string OrganizationId { get; set; }

        [Persistent]
        public string DefaultDomain { get; set; }

        [Persistent]
        public string DistinguishedName { get; set; }

        [Persistent]
        public string HomeFolder { get; set; }

        // The SharePoint Online storage limit and warning level (MB, -1 unlimited) that the portal's storage settings show.
        [Persistent]
        public int MaxSharePointOnlineStorage { get; set; }

        [Persistent]
        public int WarningSharePointOnlineStorage { get; set; }

        // The user who owns the organization's hosting space (TalleRex.EnterpriseServer.Code's ConnectWise, UltiPro and documentation code read the owner's settings by it).
        public int UserId { get; set; }

        // The organization's Exchange objects, as the Exchange service's ExtendToExchangeOrganization
        // and address book calls name them (the enterprise server's ExchangeServerController hands
        // them back to its later calls).
        [Persistent]
        public string SecurityGroup { get; set; }

        [Persistent]
        public string GlobalAddressList { get; set; }

        [Persistent]
        public string AddressList { get; set; }

        [Persistent]
        public string RoomsAddressList { get; set; }

        [Persistent]
        public string OfflineAddressBook { get; set; }

        [Persistent]
        public string AddressBookPolicy { get; set; }

        // The organization's mailbox storage limits (KB) and deleted-item retention (days), as the
        // enterprise server's ExchangeServerController sets them.
        [Persistent]
        public int IssueWarningKB { get; set; }

        [Persistent]
        public int ProhibitSendKB { get; set; }

        [Persistent]
        public int ProhibitSendReceiveKB { get; set; }

        [Persistent]
        public int KeepDeletedItemsDays { get; set; }

        // The organization's disk space in MB (mailboxes plus public folders), as ReportController stores it.
        [Persistent]
        public int DiskSpace { get; set; }

        // The organization list's IsDefault column (the owner's default organization; the portal's organization grid shows it).
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// A mailbox, contact, group or user account of an organization.
    /// </summary>
    [Serializable]
    public class ExchangeAccount
    {
        public int AccountId { get; set; }

        public int ItemId { get; set; }

        public ExchangeAccountType AccountType { get; set; }

        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string PrimaryEmailAddress { get; set; }

        public string UserPrincipalName { get; set; }

        public string SamAccountName { get; set; }

        public string AzureObjectId { get; set; }

        public bool IsO365Account { get; set; }

        public int MailboxPlanId { get; set; }

        public string SubscriberNumber { get; set; }

        // Read by the portal's account grids and delete pages.
        public ExchangeAccountStatus AccountStatus { get; set; }

        public string MailboxPlan { get; set; }

        public int LevelId { get; set; }

        public int OrganizationLocationId { get; set; }

        public bool IsVIP { get; set; }

        public bool Locked { get; set; }

        public bool Disabled { get; set; }

        public bool MailboxDeleted { get; set; }

        public bool Security { get; set; }

        public bool DailyJournalEmailEnabled { get; set; }

        public bool AllowLitigationHold { get; set; }

        public string Notes { get; set; }

        public string Color { get; set; }

        public bool O365WrongAccount { get; set; }

        // The Azure AD users import fills it from the listed user; the server reads only the name fields.
        public string Country { get; set; }

        // The linked peer and the person's names, where the caller fills them (CheckInService's weekly total report).
        public int? PeerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        // The stored fields the enterprise server's ExchangeServerController reads and writes back
        // whole (TalleRex.EnterpriseServer.DataBase's UpdateExchangeAccount takes each).
        public string AlternateEmailAddress { get; set; }
        public bool MailEnabledPublicFolder { get; set; }
        public MailboxManagerActions MailboxManagerActions { get; set; }
        public int ArchivingMailboxPlanId { get; set; }
        public bool EnableArchiving { get; set; }
        public bool ExcludedFromIUReport { get; set; }
        public string TwoFactorProvider { get; set; }
        public bool ExcludeFromMailchimpSync { get; set; }
        public bool? ScreenConnectAllowed { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public bool AutoRenewPassword { get; set; }
        public bool? SavePasswordToVault { get; set; }
        public bool ExcludeFromUsersWithoutManagerReport { get; set; }
        // Whether the account's password is kept in sync with its Microsoft 365 user (ExchangeOnlineController shows it
        // with the mailbox; OrganizationUser.IsO365PasswordSynced is the same flag of the user).
        public bool IsO365PasswordSynced { get; set; }
    }

    /// <summary>
    /// A user of an organization with its directory details.
    /// </summary>
    [Serializable]
    public class OrganizationUser
    {
        public int AccountId { get; set; }

        public int ItemId { get; set; }

        public ExchangeAccountType AccountType { get; set; }

        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string PrimaryEmailAddress { get; set; }

        public string UserPrincipalName { get; set; }

        public string SamAccountName { get; set; }

        public string AzureObjectId { get; set; }

        public bool IsO365Account { get; set; }

        public string FirstName { get; set; }

        public string Initials { get; set; }

        public string LastName { get; set; }

        public string JobTitle { get; set; }

        public string Company { get; set; }

        public string Department { get; set; }

        public string Office { get; set; }

        public OrganizationUser Manager { get; set; }

        public string BusinessPhone { get; set; }

        public string Fax { get; set; }

        public string HomePhone { get; set; }

        public string MobilePhone { get; set; }

        public string Pager { get; set; }

        public string WebPage { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        public string Notes { get; set; }

        public string ExternalEmail { get; set; }

        public bool Disabled { get; set; }

        public bool Locked { get; set; }

        public bool PasswordNeverExpires { get; set; }

        public bool UserMustChangePassword { get; set; }

        public string SubscriberNumber { get; set; }

        /// <summary>
        /// The user's service level, as ExchangeAccount.LevelId holds it.
        /// </summary>
        public int LevelId { get; set; }

        public bool IsVIP { get; set; }

        // What the portal's user lists and Office 365 pages read: the services the account is enabled for (selectors
        // leave those users out), the marker color of the account, an account whose Office 365 sign-in no longer
        // matches, and its OneDrive usage.
        public bool IsBlackBerryUser { get; set; }

        public bool IsLyncUser { get; set; }

        public bool IsOCSUser { get; set; }

        public string Color { get; set; }

        public bool O365WrongAccount { get; set; }

        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365OneDriveInfo O365OneDriveInfo { get; set; }

        public bool IsO365PasswordSynced { get; set; }

        // The peer (panel user) linked to the account, where the caller looks it up (TimesheetLockReminderService).
        public int? PeerId { get; set; }

        // The account's AI bot flags (ExchangeAccounts' IsBotAdmin and IsBotDebugEnabled columns, Migration 4093): the
        // portal's bot settings show the first and keep the second when they save the first.
        public bool IsBotAdmin { get; set; }

        public bool IsBotDebugEnabled { get; set; }

        // The directory's last sign-in, where GetAadUsersWithLastSignInData fills it (InactiveUserNotificationTask).
        public DateTimeOffset? LastSignInDateTime { get; set; }

        // Password expiry as the directory computes it (BotController's user report); DateTime.MinValue when unknown.
        public DateTime RealPasswordExpirationDateTime { get; set; }

        public bool RealPasswordNeverExpires { get; set; }

        // The preferred second factor's name (WebDavAuthController); empty for the system default.
        public string TwoFactorProvider { get; set; }

        // The package of the user's organization (AuthController's token for an org user).
        public int PackageId { get; set; }

        // The user's User Roles grid status (a UserRolesGridStatus value); UserRolesGridFilter sorts by it.
        public string UserRolesStatus { get; set; }

        // ExchangeAccounts columns TalleRex.EnterpriseServer.DataBase's GetExchangeAccount returns, which GetAccount fills by name and the User Roles
        // evaluator reads (types as SetUserGeneralSettings takes them).
        public ExchangeAccountStatus AccountStatus { get; set; }
        public bool ExcludedFromIUReport { get; set; }
        public bool ExcludeFromMailchimpSync { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public bool AutoRenewPassword { get; set; }
        public bool ExcludeFromMFACompliance { get; set; }

        // Whether the user has Remote Desktop access, and the name of its organization location (GetExchangeAccount's and
        // GetExchangeAccountsPaged's IsRDSUser and OrganizationLocationName columns; QmthProgramReport reads them).
        public bool IsRDSUser { get; set; }
        public string OrganizationLocationName { get; set; }
        // The stored account's columns and the directory's password expiry as the user search reads them (UserSearch).
        public DateTime PasswordExpirationDateTime { get; set; }
        public bool ExcludeFromMFAEnforcement { get; set; }
        public string MailboxPlan { get; set; }

        // TalleRex.EnterpriseServer.DataBase's OrganizationLocationId and OrganizationLocationName: the user's location (the Office 365 sync's administrative units).
        public int? OrganizationLocationId { get; set; }
        // The account's general settings that IOrganizationController.SetUserGeneralSettings takes (same names and
        // types), as RemoteAdController hands them back unchanged; DistinguishedName is the directory's, as the agent
        // reports it.
        public string AlternateEmailAddress { get; set; }
        public string Extension1 { get; set; }
        public string DirectPhone { get; set; }
        public string Extension2 { get; set; }
        public bool SavePasswordToVault { get; set; }
        public bool ExcludeFromUsersWithoutManagerReport { get; set; }
        public string ExclusionReasonMFACompliance { get; set; }
        public int? ExclusionReasonMFAComplianceUpdatedBy { get; set; }
        public bool ExcludeFromBlockLegacyAuthentication { get; set; }
        public bool IgnoreOversizedMailboxCondition { get; set; }
        public string DistinguishedName { get; set; }
        // ExchangeAccounts.ExclusionReasonMFAComplianceUpdatedOn (TalleRex.EnterpriseServer.DataBase Migration4093/4919 select it with ...UpdatedBy).
        public DateTime? ExclusionReasonMFAComplianceUpdatedOn { get; set; }
        // When the user was last changed, where a provider answer gives it (the ConnectWise contact sync compares it); no TalleRex.EnterpriseServer.DataBase column holds it.
        public DateTimeOffset? LastUpdatedDateTime { get; set; }
        // The user's custom attributes 1-10 (the slots of TalleRex.EnterpriseServer.Base's CustomFieldTypeEs, named by the organization's
        // CustomFields): what IOrganizationController.UpdateUserCustomData sets; UltiProController keeps its UKG values in them.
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

        public OrganizationUser()
        {
        }

        // A plain OrganizationUser with the same property values as the given one (of this type or a derived one):
        // MicrosoftOnlineServicesController.SyncUsersFromAdToEntraId hands the changed AD users on as plain users.
        public OrganizationUser(OrganizationUser source) : this()
        {
            if (source == null)
            {
                return;
            }

            foreach (var property in typeof(OrganizationUser).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(this, property.GetValue(source));
                }
            }
        }

        // Read by TalleRex.Portal.Modules's organization users list and actions: ExchangeAccount.ScreenConnectAllowed's
        // flag, the user's location names (icon tooltip), a deleted mailbox, a pending password reset, a personal folder, litigation hold.
        public bool? ScreenConnectAllowed { get; set; }
        public string Locations { get; set; }
        public bool MailboxDeleted { get; set; }
        public bool IsPendingPassword { get; set; }
        public bool IsExistFolder { get; set; }
        public bool AllowLitigationHold { get; set; }
    }

    /// <summary>
    /// A security group of an organization and its member accounts.
    /// </summary>
    [Serializable]
    public class OrganizationSecurityGroup
    {
        public int AccountId { get; set; }

        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string PrimaryEmailAddress { get; set; }

        public string UserPrincipalName { get; set; }

        public string AzureObjectId { get; set; }

        public bool IsO365Account { get; set; }

        public string Notes { get; set; }

        public ExchangeAccount[] MembersAccounts { get; set; }
        // Set when the group was not found in Microsoft 365 (TalleRex.EnterpriseServer.Code MicrosoftOnlineServicesController.ServicePlansAndLicenses then skips the remote unsync).
        public bool O365GroupNotFound { get; set; }
    }
}
