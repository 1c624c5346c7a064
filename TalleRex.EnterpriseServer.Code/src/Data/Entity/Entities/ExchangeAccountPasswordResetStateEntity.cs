using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountPasswordResetState: an account's pending password reset and its reminders
    /// (UserPasswordExpirationNotificationTask archives it once the reminder limit is reached).
    /// </summary>
    public partial class ExchangeAccountPasswordResetStateEntity
    {
        [Key]
        public int AccountID { get; set; }
        public DateTime NotifyAfter { get; set; }
        [MaxLength(10)]
        public string RestoreType { get; set; }
        public string Address { get; set; }
        [MaxLength(256)]
        public string ResetReason { get; set; }
        public int NumberOfReminders { get; set; }
        public DateTime? LastReminderTime { get; set; }
    }
}
