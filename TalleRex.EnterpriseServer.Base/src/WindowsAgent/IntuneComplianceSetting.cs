using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>A compliance setting that a compliance profile can set (table IntuneComplianceSetting).</summary>
    [Serializable]
    public class IntuneComplianceSetting
    {
        public int Id { get; set; }
        public IntuneSettingsPlatformType Platform { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ControlType { get; set; }
        public string AvailableValues { get; set; }
        public string DependsOnSetting { get; set; }
        public string DependsOnValue { get; set; }
    }

    /// <summary>A compliance profile's value of one setting (table IntuneComplianceProfileSettings).</summary>
    [Serializable]
    public class IntuneComplianceProfileSettingItem
    {
        public int Id { get; set; }
        public int ProfileId { get; set; }
        public int SettingId { get; set; }
        public string SettingValue { get; set; }
    }

    /// <summary>A compliance profile for the agent's devices, with the number of devices it is assigned to.</summary>
    [Serializable]
    public class IntuneComplianceDevicesProfile
    {
        public int Id { get; set; }
        public int? OrgItemId { get; set; }
        public string Name { get; set; }
        public IntuneComplianceProfilePlatform Platform { get; set; }
        public IntuneDeviceOwnershipType Ownership { get; set; }
        public IntuneComplianceProfileSettingItem[] Settings { get; set; }
        public int DevicesCount { get; set; }
    }

    /// <summary>An organization's compliance profile for devices without the agent.</summary>
    [Serializable]
    public class IntuneComplianceAgentlessProfile : IntuneComplianceProfileBase
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string Name { get; set; }
        public IntuneDeviceOwnershipType Ownership { get; set; }
    }

    /// <summary>
    /// What a compliance profile sends to the tenant: its platform and its setting values
    /// (MicrosoftOnlineServicesController builds the Intune profile's settings from these).
    /// </summary>
    [Serializable]
    public class IntuneComplianceProfileBase
    {
        public IntuneComplianceProfilePlatform Platform { get; set; }
        public IntuneComplianceProfileSettingItem[] Settings { get; set; }
    }

    /// <summary>
    /// The IntuneCompliance value of a device settings template (WinAgentSettingsKey.IntuneCompliance):
    /// whether the template's compliance profile is made in the tenant, and its settings.
    /// </summary>
    [Serializable]
    public class IntuneComplianceDeviceTemplate : IntuneComplianceProfileBase
    {
        public bool IntuneComplianceProfileEnabled { get; set; }
        public bool IntuneComplianceAssignmentEnabled { get; set; }
    }

    /// <summary>
    /// The AvailableValues JSON of a "multiple" compliance setting: the column names of each row.
    /// </summary>
    public class IntuneMultipleControlValues
    {
        public string[] Columns { get; set; }
    }
}
