using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PasswordsShareHistory: a password (PasswordId) a user (UserId) sent to an e-mail address, and until when the link holds.
    /// </summary>
    public partial class PasswordsShareHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public int PasswordId { get; set; }
        public int? UserId { get; set; }
        public string SentToEmail { get; set; }
        public DateTime Date { get; set; }
        public DateTime ExpirationDate { get; set; }

        public UsersEntity User { get; set; }
    }
}
