using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsUserPlans (the columns EsMapper copies to and from TeamsUserPlan).
    /// </summary>
    public partial class TeamsUserPlansEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int CustomerId { get; set; }
        public string PlanName { get; set; }
        public int PlanType { get; set; }
        public bool IsDefault { get; set; }
    }
}
