using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of HostingPlans; UserID is the plan's owner, null for none.
    /// </summary>
    public partial class HostingPlansEntity
    {
        [Key]
        public int PlanID { get; set; }
        public int? UserID { get; set; }
    }
}
