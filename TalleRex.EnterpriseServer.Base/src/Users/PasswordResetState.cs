/*
 * Password reset tracking for one account. It records the earliest time to notify, the restore
 * type and the target address, the reason, and a reminder count with a nullable time of the last
 * reminder.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PasswordResetState
    {
        public int AccountId { get; set; }
        public DateTime NotifyAfter { get; set; }
        public UserPasswordRestoreType RestoreType { get; set; }
        public string Address { get; set; }
        public string ResetReason { get; set; }
        public int NumberOfReminders { get; set; }
        public DateTime? LastReminderTime { get; set; }
    }

    /// <summary>
    /// Extends the reset state with organization and account identity, an Office 365 flag, password
    /// expiry settings and last login times; PasswordResetStateReportData lists these rows.
    /// </summary>
    public class PasswordResetStateExtended: PasswordResetState
    {
        public int OrganizationItemId { get; set; }
        public string OrganizationName { get; set; }
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string UserPrincipalName { get; set; }
        public bool IsO365Account { get; set; }
        public DateTime PasswordExpirationDateTime { get; set; }
        public bool PasswordNeverExpires { get; set; }
        public DateTime LastLoginTime { get; set; }
        public DateTime LastOffice365LoginTime { get; set; }
    }
}
