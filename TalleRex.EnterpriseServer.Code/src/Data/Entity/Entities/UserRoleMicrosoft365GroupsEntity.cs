using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleMicrosoft365Groups: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleMicrosoft365Groups")]
    public partial class UserRoleMicrosoft365GroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public string MailNickname { get; set; }
    }
}
