using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>
        /// Every service of the group the package's server offers (procedure GetPackageServiceIDs: all the virtual
        /// services of a cluster group, else the package's one service), read as the system (ActorID -1).
        /// </summary>
        int[] GetAllPackageServiceIdDynamic(int packageId, string groupName);

        /// <summary>The organization's top open Defender recommendations (procedure GetDefenderTopRecommendations, Migration 5039 and 5055).</summary>
        List<DefenderTopRecommendation> GetDefenderTopRecommendations(int orgItemId, int count, int timeoutSeconds);

        /// <summary>The organization's Log Analytics workspaces (table AzureLogAnalyticsWorkspaces; no procedure reads it).</summary>
        List<AzureLogAnalyticsWorkspacesEntity> GetAzureLogAnalyticsWorkspaces(int itemId);
    }

    /// <summary>A row of GetDefenderTopRecommendations.</summary>
    public class DefenderTopRecommendation
    {
        public string VulnerabilityId { get; set; }
        public string RecommendationId { get; set; }
        public int ExposedMachinesCount { get; set; }
        public double ExposureImpact { get; set; }
        public int Severity { get; set; }
        public string RecommendationName { get; set; }
        public string ProductName { get; set; }
        public long TotalMachineCount { get; set; }
    }
}
