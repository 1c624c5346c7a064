using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsEmergencyCallingPolicies (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    [Table("TeamsEmergencyCallingPolicies")]
    public partial class TeamsEmergencyCallingPoliciesEntity
    {
        [Key]
        public int Id { get; set; }
        public string NotificationGroup { get; set; }
        public string NotificationDialOutNumber { get; set; }
        public string NotificationMode { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
    }
}
