using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UsersExternalLogins: a user's identity at one external login provider (written by the
    /// AssociateUserExternalLogin procedure); one identity per user and provider type.
    /// </summary>
    [Table("UsersExternalLogins")]
    [PrimaryKey(nameof(UserId), nameof(Type))]
    public class UsersExternalLoginsEntity
    {
        public int UserId { get; set; }
        public int Type { get; set; }
        public string Identity { get; set; }
    }
}
