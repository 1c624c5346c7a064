namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// One user's row of the user report, as BotController.GetUserDetailedDataByEmail fills it: every
    /// property is set by name from the report column it maps to, so all of them are strings.
    /// </summary>
    public class UserReportModel
    {
        public string WebPage { get; set; }
        public string VIPStatus { get; set; }
        public string UserMustChangePasswordAtNextLogonOnPremise { get; set; }
        public string UserDomainName { get; set; }
        public string UserCreatedOnPremise { get; set; }
        public string UserCreatedEntraID { get; set; }
        public string UPN { get; set; }
        public string StreetAddress { get; set; }
        public string SharedFoldersReadWriteAccess { get; set; }
        public string SharedFoldersReadOnlyAccess { get; set; }
        public string ServiceLevel { get; set; }
        public string SavePasswordToVault { get; set; }
        public string RegionState { get; set; }
        public string PrimaryEmail { get; set; }
        public string PostalCode { get; set; }
        public string PhoneNumber { get; set; }
        public string PersonalFolderUsedSpaceGB { get; set; }
        public string PersonalFolderAllocatedSpaceGB { get; set; }
        public string PersonalFolder { get; set; }
        public string PasswordNeverExpiresOnPremise { get; set; }
        public string PasswordExpirationDate { get; set; }
        public string PasswordAgeOnPremise { get; set; }
        public string PasswordAgeEntraID { get; set; }
        public string Pager { get; set; }
        public string OnPremiseMailboxStorageUsage { get; set; }
        public string Office365Licenses { get; set; }
        public string Office { get; set; }
        public string O365OneDriveSpaceUsageMB { get; set; }
        public string Notes { get; set; }
        public string MobilePhone { get; set; }
        public string MiddleInitial { get; set; }
        public string MFAStrongAuthMethods { get; set; }
        public string MFAState { get; set; }
        public string MFAExclusionReason { get; set; }
        public string Manager { get; set; }
        public string MailboxType { get; set; }
        public string M365AppUsage { get; set; }
        public string LocationCode { get; set; }
        public string Location { get; set; }
        public string LastPasswordChangeOnPremise { get; set; }
        public string LastPasswordChangeEntraID { get; set; }
        public string LastName { get; set; }
        public string LastLoginOnPremise { get; set; }
        public string LastLoginEntraID { get; set; }
        public string JobTitle { get; set; }
        public string HomePhone { get; set; }
        public string FirstName { get; set; }
        public string Fax { get; set; }
        public string ExternalEmail { get; set; }
        public string ExcludedFromMFACompliance { get; set; }
        public string ExcludeFromInactivityReport { get; set; }
        public string ExchangeOnlineMailboxUsage { get; set; }
        public string ExchangeOnlineMailboxSendOnBehalf { get; set; }
        public string ExchangeOnlineMailboxSendAs { get; set; }
        public string ExchangeOnlineMailboxLitigationStorageUsageMB { get; set; }
        public string ExchangeOnlineRetentionPolicy { get; set; }
        public string ExchangeOnlineMailboxFullAccess { get; set; }
        public string ExchangeOnlineMailboxCreateTime { get; set; }
        public string ExchangeOnlineMailboxContactsAccess { get; set; }
        public string ExchangeOnlineMailboxCalendarAccess { get; set; }
        public string ExchangeOnlineArchiveStorageUsageMB { get; set; }
        public string EmailSignatureName { get; set; }
        public string EmailSecurityUserEnabled { get; set; }
        public string EmailReplySignatureName { get; set; }
        public string EmailProtectionReportEnabled { get; set; }
        public string DisplayName { get; set; }
        public string DisableUser { get; set; }
        public string DisableTicketNumber { get; set; }
        public string DisableReason { get; set; }
        public string Devices { get; set; }
        public string Department { get; set; }
        public string DefaultSignInMethod { get; set; }
        public string Custom9 { get; set; }
        public string Custom8 { get; set; }
        public string Custom7 { get; set; }
        public string Custom6 { get; set; }
        public string Custom5 { get; set; }
        public string Custom4 { get; set; }
        public string Custom3 { get; set; }
        public string Custom2 { get; set; }
        public string Custom10 { get; set; }
        public string Custom1 { get; set; }
        public string Country { get; set; }
        public string Company { get; set; }
        public string City { get; set; }
        public string AzureRoleName { get; set; }
        public string AzureObjectID { get; set; }
        public string AutoRenewPassword { get; set; }
        public string AlternateEmailAddress { get; set; }
        public string ActiveServices { get; set; }
        public string AccountNumber { get; set; }
        public string AccountIsLockedOutOnPremise { get; set; }
        public string AccountID { get; set; }
    }
}
