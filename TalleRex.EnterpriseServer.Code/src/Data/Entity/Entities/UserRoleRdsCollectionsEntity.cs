using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleRdsCollections: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleRdsCollections")]
    public partial class UserRoleRdsCollectionsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public int RdsCollectionId { get; set; }
    }
}
