using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleLicenses: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleLicenses")]
    public partial class UserRoleLicensesEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public string OfferId { get; set; }
    }
}
