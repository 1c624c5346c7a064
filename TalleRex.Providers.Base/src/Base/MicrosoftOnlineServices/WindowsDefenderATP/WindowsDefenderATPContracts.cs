using System;

// Defender for Endpoint results named by the provider interface; the enterprise server maps a
// vulnerability to its entities by Id.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP
{
    [Serializable]
    public class WindowsDefenderVulnerability
    {
        public string Id { get; set; }
        // The columns of AzureDefenderVulnerability that EsMapper copies by name; AzureDefenderCatalog compares UpdatedOn.
        public string Name { get; set; }
        public string Description { get; set; }
        public int Severity { get; set; }
        public string CvssV3 { get; set; }
        public long ExposedMachines { get; set; }
        public DateTime? PublishedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public bool PublicExploit { get; set; }
        public bool ExploitVerified { get; set; }
        public bool ExploitInKit { get; set; }
        // The recommendation the vulnerability was read for and its last change (MicrosoftOnlineServicesController.SyncAzureDefenderRecommendationVulnerabilities).
        public string RecommendationId { get; set; }
        public DateTime LastModifiedOn { get; set; }
    }

    [Serializable]
    public class WindowsDefenderRecommendations : TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.GeneralApiErrorModel
    {
        // The tenant's recommendations and the API error fields, as MicrosoftOnlineServicesController.SecurityAndDefenderIncidents (and .50's
        // older form) read them.
        public System.Collections.Generic.List<WindowsDefenderRecommendation> Recommendations { get; set; } = new System.Collections.Generic.List<WindowsDefenderRecommendation>();
    }

    /// <summary>
    /// A Defender for Endpoint security recommendation; TalleRex.EnterpriseServer.Code copies every field into EMSSecurityRecommendation,
    /// writes them into ConnectWise tickets and maps Id to AzureDefenderMachineRecommendationEntity.RecommendationId.
    /// Status is compared with WindowsDefenderRecommendationStatusEnum's names as text.
    /// </summary>
    [Serializable]
    public class WindowsDefenderRecommendation
    {
        public string Id { get; set; }
        public string ProductName { get; set; }
        public string RecommendationName { get; set; }
        public string Weaknesses { get; set; }
        public string Vendor { get; set; }
        public string RecommendedVersion { get; set; }
        public string RecommendedProgram { get; set; }
        public string RecommendedVendor { get; set; }
        public string RecommendationCategory { get; set; }
        public string SubCategory { get; set; }
        public double SeverityScore { get; set; }
        public bool PublicExploit { get; set; }
        public bool ActiveAlert { get; set; }
        public string[] AssociatedThreats { get; set; }
        public string RemediationType { get; set; }
        public string Status { get; set; }
        public double ConfigScoreImpact { get; set; }
        public double ExposureImpact { get; set; }
        public int TotalMachineCount { get; set; }
        public int ExposedMachinesCount { get; set; }
        public int NonProductivityImpactedAssets { get; set; }
        public string RelatedComponent { get; set; }
    }
}
