using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsUpdateManagementPolicies (the columns EsMapper copies to and from UpdateManagementPolicy).
    /// </summary>
    [Table("TeamsUpdateManagementPolicies")]
    public partial class TeamsUpdateManagementPoliciesEntity
    {
        public bool AllowPreview { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
