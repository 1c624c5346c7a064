using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A snapshot of one Defender recommendation's vulnerabilities, as MicrosoftOnlineServicesController.DefenderVulnerabilitiesAndAutopilotSync's
    /// link sync writes it. No TalleRex.EnterpriseServer.DataBase migration creates this table (nor AzureDefenderMachineRecommendationVulnerability):
    /// the columns are the ones the sync reads and writes, so the sync fails at its database step until a migration does.
    /// </summary>
    public class AzureDefenderMachineRecommendationSnapshotEntity
    {
        [Key]
        public int Id { get; set; }
        public string RecommendationId { get; set; }
        public string AzureDefenderMachineId { get; set; }
        [ForeignKey(nameof(AzureDefenderMachineId))] public AzureDefenderMachineEntity AzureDefenderMachine { get; set; }
        public string ActionsAndPrograms { get; set; }
        public DateTime? ChangedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public DateTime ExecutedAt { get; set; }
        [ForeignKey(nameof(AzureDefenderMachineRecommendationVulnerabilityEntity.SnapshotId))]
        public List<AzureDefenderMachineRecommendationVulnerabilityEntity> AzureDefenderMachineRecommendationVulnerabilities { get; set; } = new List<AzureDefenderMachineRecommendationVulnerabilityEntity>();
    }

    /// <summary>A vulnerability linked to a recommendation snapshot (see AzureDefenderMachineRecommendationSnapshotEntity).</summary>
    [Table("AzureDefenderMachineRecommendationVulnerability")]
    public class AzureDefenderMachineRecommendationVulnerabilityEntity
    {
        [Key]
        public int Id { get; set; }
        public int SnapshotId { get; set; }
        public string AzureDefenderVulnerabilityId { get; set; }
        [ForeignKey(nameof(AzureDefenderVulnerabilityId))] public AzureDefenderVulnerabilityEntity AzureDefenderVulnerability { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
