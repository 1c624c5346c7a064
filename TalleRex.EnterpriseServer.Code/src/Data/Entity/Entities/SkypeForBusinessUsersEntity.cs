using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SkypeForBusinessUsers (the former LyncUsers): an account on a Skype for Business plan.
    /// </summary>
    public class SkypeForBusinessUsersEntity
    {
        [Key]
        public int SkypeForBusinessUserID { get; set; }
        public int SkypeForBusinessUserPlanID { get; set; }
    }
}
