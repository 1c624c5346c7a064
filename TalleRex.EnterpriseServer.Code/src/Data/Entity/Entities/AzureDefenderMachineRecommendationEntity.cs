using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderMachineRecommendation (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class AzureDefenderMachineRecommendationEntity
    {
        [Key]
        public int Id { get; set; }
        public string RecommendationId { get; set; }
        public int OrgItemId { get; set; }
        public string MachineId { get; set; }
        public string ProductName { get; set; }
        public string RecommendationName { get; set; }
        public long Weaknesses { get; set; }
        public string RecommendedVersion { get; set; }
        public bool PublicExploit { get; set; }
        public long TotalMachineCount { get; set; }
        public long ExposedMachinesCount { get; set; }
        public string RelatedComponent { get; set; }
        public DateTime? ResolvedAt { get; set; }
        public bool IsVulnerabilitiesLinked { get; set; }
    }
}
