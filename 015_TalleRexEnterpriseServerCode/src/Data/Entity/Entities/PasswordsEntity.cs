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
    }
}
