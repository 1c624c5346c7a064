/*
 * Settings for the Office 365 user account synchronization task: a limit on simultaneous tasks, a
 * notification address, a title, a schedule and sixteen on/off options.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class MosO365UsersSyncTaskParameters
    {
        public const string OfficeUserAccountSynchronization = "Office 365 User Account Synchronization";

        /// <summary>
        /// No initializer sets this, so it starts at 0.
        /// </summary>
        public int MaxNumberOfSimultaneousTasks { get; set; }

        /// <summary>
        /// Email для промежуточных уведомлений о запуске синхронизации и для записи ошибок при их возникновении
        /// </summary>
        public string EmailAddressToNotify { get; set; }
        
        public string TaskNameTitle { get; set; } = OfficeUserAccountSynchronization;

        #region Options

        /// <summary>
        /// All sixteen options start false, so each one must be turned on explicitly.
        /// </summary>
        public bool SyncUsers { get; set; }
        public bool SyncGroups { get; set; }
        public bool GroupAdMasterSyncMode { get; set; }
        public bool SyncLicenses { get; set; }
        public bool SyncUsersAttributesAndRoles { get; set; }
        public bool IsSyncUsersAttributesTestMode { get; set; }
        public bool AadUserSyncPriority { get; set; }
        public bool SyncEmailAddresses { get; set; }
        public bool IsSyncUnmatchedPrimaryEmails { get; set; }
        public bool SyncDomains { get; set; }
        public bool FixSubscriptionsQuantity { get; set; }
        public bool SyncAzureBudgets { get; set; }
        public bool SyncAdministrativeUnits { get; set; }
        public bool RemoveOrphanedDLists { get; set; }
        public bool DeleteUnmatchedUsers { get; set; }
        public bool DeleteUnmatchedGroups { get; set; }

        #endregion

        /// <summary>
        /// Each instance gets its own default-constructed ScheduleInfo, so the schedule is never
        /// null on a fresh object.
        /// </summary>
        public ScheduleInfo ScheduleInfo { get; set; } = new ScheduleInfo();
    }
}
