/*
 * Carries every input a scheduled create-user task needs: identity and password, contact and
 * directory attributes, notification choices, mailbox and archiving plans, group memberships,
 * remote AD mapping, personal folder, RDS collections and email-security options. The constructor
 * starts all four list properties empty, so callers can add to them directly. The setters can
 * still replace them with null.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Providers.Base.RemoteDesktopServices;
using TalleRex.Core.Common.Providers.Base.EmailSecurity;

namespace TalleRex.CoreEnterpriseServer.Base.Scheduling.Models
{
    /// <summary>
    /// Binary serialization of this type also needs every field type it holds to be serializable.
    /// </summary>
    [Serializable]
    public class CreateUserTaskExecuteDataModel
    {
        public CreateUserTaskExecuteDataModel()
        {
            Groups = new List<CreateUserTaskGroupsDataModel>();
            NewRemoteAdMappedUsers = new List<WindowsAgent.RemoteAd.RemoteAdUser>();
            OnlineGroups = new List<CreateUserTaskGroupsDataModel>();
            RdsCollections = new List<RdsCollection>();
        }

        public int PackageId { get; set; }
        public int ItemId { get; set; }
        public int AccountId { get; set; }
        /// <summary>
        /// IsO365User is kept separate from IsMailboxUser, so the two flags can be combined
        /// independently.
        /// </summary>
        public bool IsO365User { get; set; }
        public int CreatedBy { get; set; }

        public string DisplayName { get; set; }
        public string AccountName { get; set; }
        public string DomainName { get; set; }
        public string PasswordString { get; set; }
        public string AlternateEmail { get; set; }
        public string SubscruberNumber { get; set; }
        /// <summary>
        /// The flag and string pairs here and below (welcome letter, setup instructions, password
        /// request by email or by mobile) each hold a choice and its target. Nothing in this model
        /// ties the string to its flag.
        /// </summary>
        public bool IsSendWelcomeUserLetter { get; set; }
        public string SendWelcomeUserEmail { get; set; }
        public string TwoFactorProvider { get; set; }
        public bool IsMailboxUser { get; set; }
        public bool IsSendEmailSetupInstructions { get; set; }
        public string SendEmailSetupInstructions { get; set; }
        /// <summary>
        /// The nullable ids (mailbox plan, archiving plan, email signature, remote AD device) can
        /// be absent. LyncUserPlanId is a plain int and defaults to 0 instead.
        /// </summary>
        public int? MailboxPlanId { get; set; }
        public int? ArchivingMailboxPlanId { get; set; }
        public bool EnableArchiving { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Initials { get; set; }
        public string BusinessPhone { get; set; }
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
        public int ServiceLevel { get; set; }
        public bool Vip { get; set; }
        public int Location { get; set; }
        public int? EmailSignatureId { get; set; }
        /// <summary>
        /// Groups and OnlineGroups share one element type, and each element carries its own
        /// AccountType.
        /// </summary>
        public List<CreateUserTaskGroupsDataModel> Groups { get; set; }
        public bool IsRemoteAdAllowed { get; set; }
        public int? CreateInRemoteAdDeviceId { get; set; }
        public List<WindowsAgent.RemoteAd.RemoteAdUser> NewRemoteAdMappedUsers { get; set; }
        public bool IsSendPasswordRequestEmail { get; set; }
        public bool IsSendPasswordRequestMobile { get; set; }
        public string SendPasswordRequestEmail { get; set; }
        public string SendPasswordRequestMobile { get; set; }
        public string OfferId { get; set; }
        /// <summary>
        /// SelectedUser is the only reference-type property not initialized by the constructor
        /// besides the strings, so it is null until set.
        /// </summary>
        public UserInfo SelectedUser { get; set; }
        public List<CreateUserTaskGroupsDataModel> OnlineGroups { get; set; }
        public bool SkypeFBUserChecked { get; set; }
        public int LyncUserPlanId { get; set; }
        /// <summary>
        /// The personal-folder settings (name, drive letter, size, soft quota) travel together with
        /// IsNeedSetPersonalFolder.
        /// </summary>
        public bool IsNeedSetPersonalFolder { get; set; }
        public string PersonalFolderName { get; set; }
        public string DriverLetter { get; set; }
        public decimal PersonalFolderSize { get; set; }
        public bool CreateQuotaSoft { get; set; }
        public List<RdsCollection> RdsCollections { get; set; }

        /// <summary>
        /// The email-security fields come together: an enable flag, a daily journal flag and the
        /// protection report frequency.
        /// </summary>
        public bool EnableEmailSecurity { get; set; }
        public bool EnableDailyJournalEmail { get; set; }
        public EmailSecurityRecipientProtectionReportFrequencyEnum EmailProtectionReportFrequency { get; set; }
    }
}
