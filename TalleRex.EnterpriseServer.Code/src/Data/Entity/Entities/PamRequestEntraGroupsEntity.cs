using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PamRequestEntraGroups (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class PamRequestEntraGroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public string GroupId { get; set; }
        public int PAMRequestId { get; set; }
        public string DisplayNameHistory { get; set; }
        public bool RequiredAuthenticationHistory { get; set; }
    }
}
