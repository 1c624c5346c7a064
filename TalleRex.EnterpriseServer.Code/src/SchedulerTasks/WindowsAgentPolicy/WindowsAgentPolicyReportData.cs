using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.WindowsAgentPolicy;

/// <summary>One organization's row of the Windows agent policy report, with one entry per device settings template.</summary>
public class WindowsAgentPolicyReportData
{
    public string Customer { get; set; }
    public Organization Organization { get; set; }
    public string ServiceLevel { get; set; }
    public WindowsAgentPolicyReportTemplateData[] TemplatesData { get; set; } = [];
}

/// <summary>One device settings template of the Windows agent policy report: what it turns on, and how it stands against the Intune baselines.</summary>
public class WindowsAgentPolicyReportTemplateData
{
    public string TemplateName { get; set; }
    public int NumberOfDevicesWithTemplateApplied { get; set; }
    public bool PolicyCreationValue { get; set; }
    public bool IntuneManagementValue { get; set; }
    public int NumberOfActiveIntuneSettings { get; set; }
    public int NumberOfMissingBaselineSettings { get; set; }
    public int NumberOfNotMatchingBaselineSettings { get; set; }
    public bool ThirdPartyPatchingEnabled { get; set; }
    public bool LocalAdminEnabled { get; set; }
    public string WindowsUpdateSettings { get; set; }
    public bool DiskCleanupEnabled { get; set; }
    public string IntuneDeviceOwnership { get; set; }
    public bool IntuneCreateDeviceGroup { get; set; }
    public string AutopilotTemplate { get; set; }
    public string OperatingSystemFeatureUpdate { get; set; }
    public bool MicrosoftDefenderEnabled { get; set; }
    public bool AutoEnrollDeviceInIntune { get; set; }
}
