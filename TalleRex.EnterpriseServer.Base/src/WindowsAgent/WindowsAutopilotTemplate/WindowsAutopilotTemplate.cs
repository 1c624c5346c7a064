using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate
{
    /// <summary>
    /// A Windows Autopilot deployment profile template of an organization (ItemId) or, with no ItemId, of the
    /// system, as TalleRex.EnterpriseServer.Code's WindowsAgentController reads and writes it. LocaleName and ReferencedInSettingsProfilesCount
    /// are filled by the server, not mapped from the table.
    /// </summary>
    [Serializable]
    public class WindowsAutopilotTemplate
    {
        public int Id { get; set; }
        public int? ItemId { get; set; }
        public WindowsAutopilotTemplateType Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public WindowsAutopilotTemplateDeploymentMode DeploymentMode { get; set; }
        public WindowsAutopilotTemplateAzureAdJoinType AzureAdJoinType { get; set; }
        public bool HybridAzureADJoinSkipConnectivityCheck { get; set; }
        public bool EulaHidden { get; set; }
        public bool PrivacySettingsHidden { get; set; }
        public bool EscapeLinkHidden { get; set; }
        public WindowsAutopilotTemplateUserAccountType UserAccountType { get; set; }
        public bool PreprovisioningAllowed { get; set; }
        public string Locale { get; set; }
        public string LocaleName { get; set; }
        public bool KeyboardSelectionPageSkipped { get; set; }
        public string DeviceNameTemplate { get; set; }
        public bool ConvertAllTargetedDevicesToAutopilot { get; set; }
        public bool IsDefaultForNewDeviceSettings { get; set; }
        public int ReferencedInSettingsProfilesCount { get; set; }
    }

    /// <summary>One language a template's Locale can take (table WindowsAutopilotTemplateLocaleList).</summary>
    [Serializable]
    public class WindowsAutopilotTemplateLocaleListItem
    {
        public string Locale { get; set; }
        public string Name { get; set; }
    }
}
