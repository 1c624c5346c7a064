using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// The user columns CheckInService.GetEmployees matches ticketing members by (the SHA-512 of the
    /// lower-cased e-mail) and lists. No migration creates them, so they are not mapped: other Users
    /// queries keep working, and that query fails until the columns exist.
    /// </summary>
    public partial class UsersEntity
    {
        [NotMapped]
        public byte[] EmailHash { get; set; }
        [NotMapped]
        public bool IsActive { get; set; }
        [NotMapped]
        public bool IsLocked { get; set; }
        [NotMapped]
        public string FullName { get; set; }
    }
}
