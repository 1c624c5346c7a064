using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleSendOnBehalfUsers: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleSendOnBehalfUsers")]
    public partial class UserRoleSendOnBehalfUsersEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public string AccountName { get; set; }
    }
}
