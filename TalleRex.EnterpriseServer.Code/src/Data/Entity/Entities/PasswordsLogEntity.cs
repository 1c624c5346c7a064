using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PasswordsLog: what a user (UserId) did to a password (PasswordId), and when.
    /// </summary>
    public partial class PasswordsLogEntity
    {
        [Key]
        public int Id { get; set; }
        public int PasswordId { get; set; }
        public int UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Comment { get; set; }
    }
}
