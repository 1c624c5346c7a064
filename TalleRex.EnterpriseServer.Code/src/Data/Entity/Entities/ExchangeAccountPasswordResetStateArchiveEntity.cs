using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountPasswordResetStateArchive: a password reset state moved out of
    /// ExchangeAccountPasswordResetState (UserPasswordExpirationNotificationTask).
    /// </summary>
    public partial class ExchangeAccountPasswordResetStateArchiveEntity
    {
        [Key]
        public long Id { get; set; }
        public int AccountID { get; set; }
        public DateTime NotifyAfter { get; set; }
        [MaxLength(10)]
        public string RestoreType { get; set; }
        public string Address { get; set; }
        [MaxLength(256)]
        public string ResetReason { get; set; }
        public int NumberOfReminders { get; set; }
        public DateTime? LastReminderTime { get; set; }
        public DateTime? TimeOfPasswordReset { get; set; }
    }
}
