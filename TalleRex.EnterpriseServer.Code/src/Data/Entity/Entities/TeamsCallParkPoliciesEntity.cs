using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsCallParkPolicies (the columns EsMapper copies to and from CallParkPolicy).
    /// </summary>
    [Table("TeamsCallParkPolicies")]
    public partial class TeamsCallParkPoliciesEntity
    {
        public bool AllowCallPark { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
