using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UsersPIMEligibleRoles (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class UsersPIMEligibleRolesEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public string PimEntraRoleId { get; set; }
    }
}
