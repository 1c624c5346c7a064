/*
 * Carries the values for creating a user under a package item, as plain auto-properties with no
 * attributes or logic. Many names match CreateActiveUserRequestData, but some types differ:
 * TwoFactorProvider and Country are strings, and ManagerAccountId, BirthDate and HireDate are
 * non-nullable. It also adds password, Exchange Online, report-exclusion, sync and SharePoint
 * settings that the request class does not have. OfferIds, UserRoleLicensesOffers,
 * SharePointPermissions and PersonalFolderSize start with values, so a new instance holds empty
 * collections and 10 rather than null or 0.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests
{
	public class CreateOrgUserModel
    {
        /// <summary>
        /// PackageId and ItemId appear here in place of the request class's OrganizationId; both
        /// are plain ints and read 0 until set.
        /// </summary>
        public int PackageId { get; set; }
        public int ItemId { get; set; }
	    public string AccountName { get; set; }
        public string DomainName { get; set; }
		public string JobTitle { get; set; }
		public string Department { get; set; } 
	    public int Location { get; set; }
	    public int ServiceLevel { get; set; }
        public bool Vip { get; set; }
        public string FirstName { get; set; }
	    public string LastName { get; set; }
	    public string Initials { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string AlternateEmail { get; set; }
	    public string ExternalEmail { get; set; }
		public bool IsSendPassword { get; set; }
        public bool IsSendPasswordRequestEmail { get; set; }
        public bool IsSendPasswordRequestMobile { get; set; }
        public string SendPasswordRequestMobile { get; set; }
        /// <summary>
        /// A string here, while CreateActiveUserRequestData holds it as the TwoFactorProvider enum.
        /// </summary>
        public string TwoFactorProvider { get; set; }
        public bool IsO365User { get; set; }
        public bool ExcludeFromMFACompliance { get; set; }
        public string ExclusionReasonMFACompliance { get; set; }
        public bool BlockingExclude { get; set; }
        /// <summary>
        /// AccountType and ExchangeOnlineAccountType below share the ExchangeAccountType type but
        /// are independent properties, each set on its own.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.ExchangeAccountType AccountType { get; set; }
        public int? DisclaimerId { get; set; }
        public int? EmailSignatureId { get; set; }
        public int? ReplySignatureId { get; set; }
        public bool BlockLocalSignatures { get; set; }
        public int? DeviceProfileOverride { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        /// <summary>
        /// A string, where the request class holds a nullable CountryId int.
        /// </summary>
        public string Country { get; set; }
        public string BusinessPhone { get; set; }
        public string Extension1 { get; set; }
        public string DirectPhone { get; set; }
        public string Extension2 { get; set; }
        public string MobilePhone { get; set; }
        public string FaxPhone { get; set; }
        public string Company { get; set; }
        public string Office { get; set; }
        /// <summary>
        /// A plain int, so no manager reads as 0, not null; the separate Manager string further
        /// down is not linked to it in this class.
        /// </summary>
        public int ManagerAccountId { get; set; }
        /// <summary>
        /// BirthDate and HireDate are non-nullable, so an unset value reads as DateTime.MinValue
        /// rather than null as in the request class.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public DateTime HireDate { get; set; }
        public string HomePhone { get; set; }
        public string Pager { get; set; }
        public string WebPage { get; set; }
        public bool IsNeedSetPersonalFolder { get; set; }
        public string DriverLetter { get; set; }
        public bool CreateQuotaSoft { get; set; }
		public string AssignToSharedFolder { get; set; }
		public string SharedFolderAccessType { get; set; }
	    /// <summary>
	    /// Starts as a shared empty array from Array.Empty, so reading it never gives null unless
	    /// null is assigned.
	    /// </summary>
	    public string[] OfferIds { get; set; } = Array.Empty<string>();
	    public string PersonalFolderName { get; set; }
	    /// <summary>
	    /// Same default of 10 as PersonalFolderSize in CreateActiveUserRequestData.
	    /// </summary>
	    public decimal PersonalFolderSize { get; set; } = 10;
		public bool ExcludeFromBlockLegacyAuthentication { get; set; }
		public bool IsExchangeOnlineUser { get; set; }
		public bool IsExchangeOnlineAvailable { get; set; }
		public string Manager { get; set; }
		public string UserPrincipalName { get; set; }
		public string PasswordString { get; set; }
		public bool IsPasswordNeverExpire { get; set; }
		public bool IsUserMustChangePassword { get; set; }
		public bool AutoRenewPassword { get; set; }
		public bool SavePasswordToVault { get; set; }
		public bool ExcludedFromUiReport { get; set; }
		public bool ExcludeFromMailchimpSync { get; set; }
	    public TalleRex.Providers.Base.HostedSolution.ExchangeAccountType ExchangeOnlineAccountType { get; set; }
		public bool IsExchangeOnlineLicenseSelected { get; set; }
		public string SendEmailSetupInstructions { get; set; }
		public string SendWelcomeUserEmail { get; set; }
		public string SubscriberNumber { get; set; }
		/// <summary>
		/// Nullable, matching the request class's ActivationDate, so null means no scheduled date.
		/// </summary>
		public DateTime? ScheduledActivationDate { get; set; }
        /// <summary>
        /// Starts as a new empty list per instance, so items can be added without a null check.
        /// </summary>
        public List<SiteListPermission> SharePointPermissions { get; set; } = new List<SiteListPermission>();
        /// <summary>
        /// Like OfferIds, starts as an empty array rather than null.
        /// </summary>
        public string[] UserRoleLicensesOffers { get; set; } = Array.Empty<string>();
    }
}
