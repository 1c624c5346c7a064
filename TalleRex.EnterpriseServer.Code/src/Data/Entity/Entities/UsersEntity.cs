using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Users: the control panel's accounts.
    /// </summary>
    public partial class UsersEntity
    {
        [Key]
        public int UserID { get; set; }
        public int RoleID { get; set; }
        public int? OwnerID { get; set; }
        public string Username { get; set; }
        public bool IsPeer { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
