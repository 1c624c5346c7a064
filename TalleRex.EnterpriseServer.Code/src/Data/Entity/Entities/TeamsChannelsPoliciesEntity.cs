using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of TeamsChannelsPolicies (the columns EsMapper copies to and from ChannelsPolicy).
    /// </summary>
    [Table("TeamsChannelsPolicies")]
    public partial class TeamsChannelsPoliciesEntity
    {
        public bool AllowPrivateChannelCreation { get; set; }
        [Key]
        public int Id { get; set; }
        public int TeamsUserPlanId { get; set; }
        public bool UseDefault { get; set; }
        public string OriginName { get; set; }
        public bool CanBeDefinedOnlyInsideOrg { get; set; }
        public string Name { get; set; }
    }
}
