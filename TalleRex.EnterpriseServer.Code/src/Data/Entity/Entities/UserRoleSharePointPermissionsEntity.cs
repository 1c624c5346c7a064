using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleSharePointPermissions: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleSharePointPermissions")]
    public partial class UserRoleSharePointPermissionsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public string SiteListId { get; set; }
        public string SiteUrl { get; set; }
        public int? Permission { get; set; }
        public string Name { get; set; }
    }
}
