using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PasswordsHistory: an earlier version of a password (PasswordId).
    /// </summary>
    public partial class PasswordsHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public int PasswordId { get; set; }
    }
}
