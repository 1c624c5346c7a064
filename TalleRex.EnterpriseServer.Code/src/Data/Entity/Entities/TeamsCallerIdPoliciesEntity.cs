using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsCallerIdPolicies (the columns EsMapper copies to and from CallerIdPolicy).
    /// </summary>
    [Table("TeamsCallerIdPolicies")]
    public partial class TeamsCallerIdPoliciesEntity
    {
        public bool BlockIncomingPstnCallerID { get; set; }
        public bool EnableUserOverride { get; set; }
        public int CallingIDSubstitute { get; set; }
        public string ServiceNumber { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
