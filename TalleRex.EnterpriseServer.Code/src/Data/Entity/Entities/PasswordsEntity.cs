using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Passwords: a stored password of a user's documentation.
    /// </summary>
    public partial class PasswordsEntity
    {
        [Key]
        public int ID { get; set; }
        public int UserId { get; set; }
        public bool IsPrivate { get; set; }
        public string Description { get; set; }
        public string ObjectName { get; set; }
        public string Version { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        public DateTime? DeletedAt { get; set; }
        public bool? NotifyOnAccess { get; set; }
        public bool? ContainsMfaSecretKey { get; set; }
    }
}
