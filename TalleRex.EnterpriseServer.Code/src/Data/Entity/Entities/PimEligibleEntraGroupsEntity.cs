using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PimEligibleEntraGroups (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class PimEligibleEntraGroupsEntity
    {
        [Key]
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string GroupId { get; set; }
        public string GroupDisplayName { get; set; }
    }
}
