using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UserRoleIntuneAppsOrgs: one setting of a user role (UserRoleId), as EsMapper writes and reads it.
    /// </summary>
    [Table("UserRoleIntuneAppsOrgs")]
    public partial class UserRoleIntuneAppsOrgsEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserRoleId { get; set; }
        public int IntuneAppOrgId { get; set; }
    }
}
