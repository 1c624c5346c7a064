/*
 * Tracks a pending password reset for an account: when to notify, the restore type, an address, a
 * reason, a reminder count, and a last reminder time that may be null.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class PasswordResetState
    {
        public int AccountId { get; set; }
        public DateTime NotifyAfter { get; set; }
        public UserRestoreTypes RestoreType { get; set; }
        public String Address { get; set; }
        public String ResetReason { get; set; }
        public int NumberOfReminders { get; set; }

        public DateTime? LastReminderTime { get; set; }
    }

    /// <summary>
    /// Adds organization and account naming fields to the base state; the parameterless
    /// construction leaves the inherited fields at their defaults.
    /// </summary>
    public class PasswordResetStateExtended : PasswordResetState
    {
        public int OrganizationItemId { get; set; }
        public string OrganizationName { get; set; }
        public string AccountName { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
