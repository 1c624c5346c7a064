using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleShareFolders: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleShareFolders")]
    public partial class UserRoleShareFoldersEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public string ShareFolder { get; set; }
        public string AccessType { get; set; }
    }
}
