using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsOnlinePstnUsages (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class TeamsOnlinePstnUsagesEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int OnlineVoiceRoutingPolicyId { get; set; }
    }
}
