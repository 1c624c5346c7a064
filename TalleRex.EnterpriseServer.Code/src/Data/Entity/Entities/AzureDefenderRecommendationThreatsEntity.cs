using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderRecommendationThreats (Migration 4359): a threat associated with a Defender recommendation.
    /// </summary>
    public partial class AzureDefenderRecommendationThreatsEntity
    {
        [Key]
        public int Id { get; set; }
        public string RecommendationId { get; set; }
        public string Threat { get; set; }
    }
}
