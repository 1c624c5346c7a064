using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SkypeForBusinessUserPlans (the former LyncUserPlans): a plan and the organization item it belongs to.
    /// </summary>
    public class SkypeForBusinessUserPlansEntity
    {
        [Key]
        public int SkypeForBusinessUserPlanID { get; set; }
        public int ItemID { get; set; }
    }
}
