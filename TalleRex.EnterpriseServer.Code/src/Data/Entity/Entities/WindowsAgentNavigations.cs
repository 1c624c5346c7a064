using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Navigations WindowsAgentController's parts include, each over a column TalleRex.EnterpriseServer.DataBase's migrations create.

    public partial class AzureDefenderMachineRecommendationEntity
    {
        [ForeignKey(nameof(RecommendationId))] public AzureDefenderRecommendationEntity Recommendation { get; set; }
    }

    public partial class AzureDefenderMachineVulnerabilityEntity
    {
        [ForeignKey(nameof(VulnerabilityId))] public AzureDefenderVulnerabilityEntity Vulnerability { get; set; }
    }

    public partial class VeeamO365JobSessionsEntity
    {
        [ForeignKey(nameof(JobId))] public VeeamO365JobsEntity Job { get; set; }
    }

    public partial class DeviceRemoteAccessUsersEntity
    {
        [ForeignKey(nameof(DeviceId))] public DeviceEntity Device { get; set; }
    }

    public partial class DeviceEntity
    {
        // The DeviceInfo row of the same Id (DeviceInfoEntity.IdNavigation is its other end).
        [InverseProperty(nameof(DeviceInfoEntity.IdNavigation))] public DeviceInfoEntity DeviceInfo { get; set; }
    }
}
