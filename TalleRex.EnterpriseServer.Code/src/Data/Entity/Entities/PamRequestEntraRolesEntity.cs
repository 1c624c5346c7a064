using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PamRequestEntraRoles (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class PamRequestEntraRolesEntity
    {
        [Key]
        public int Id { get; set; }
        public string RoleId { get; set; }
        public int PAMRequestId { get; set; }
        public string DisplayNameHistory { get; set; }
        public bool RequiredAuthenticationHistory { get; set; }
    }
}
