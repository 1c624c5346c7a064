using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UsersPAMShadowGroup (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class UsersPAMShadowGroupEntity
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public int ServicePAMShadowGroupId { get; set; }
    }
}
