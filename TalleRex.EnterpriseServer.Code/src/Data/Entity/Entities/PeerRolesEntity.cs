using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PeerRoles: a role a user (OwnerUserId) defines for his peers; Inheritable roles are offered to the
    /// owner's customers, and SystemRole names the built-in role a system row stands for (null for own roles).
    /// </summary>
    public partial class PeerRolesEntity
    {
        [Key]
        public int ID { get; set; }
        public int OwnerUserId { get; set; }
        public string Name { get; set; }
        public bool? Inheritable { get; set; }
        public int? SystemRole { get; set; }
    }
}
