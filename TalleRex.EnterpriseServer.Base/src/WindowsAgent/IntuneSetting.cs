using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One entry of the Intune settings catalog (table IntuneSettingsCatalog), as TalleRex.EnterpriseServer.Code's WindowsAgentController
    /// maps it for the template editors, imports and the catalog sync task.
    /// </summary>
    [Serializable]
    public class IntuneSetting
    {
        public int Id { get; set; }
        public string Platform { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string SettingId { get; set; }
        public string BaseUri { get; set; }
        public string OffsetUri { get; set; }
        public string UxBehavior { get; set; }
        public string Options { get; set; }
        public string DefaultValue { get; set; }
        public string RootDefinitionId { get; set; }
        public bool Deleted { get; set; }
        public bool MarkedAsDeprecated { get; set; }
        public IntuneSettingDependency[] Dependencies { get; set; }
    }

    /// <summary>A dependency between catalog settings (table IntuneSettingsCatalogDependency).</summary>
    [Serializable]
    public class IntuneSettingDependency
    {
        public int Id { get; set; }
        public string DependentOn { get; set; }
        public string ParentSettingId { get; set; }
        public string DependedOnBy { get; set; }
        public bool Required { get; set; }
        public bool IsOption { get; set; }
    }

    /// <summary>A catalog setting that an organization's profile still uses after the catalog marked it deleted or deprecated.</summary>
    [Serializable]
    public class OrganizationIntuneSetting : IntuneSetting
    {
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
    }

    /// <summary>The settings read from an imported file or from templates, with the errors of the import.</summary>
    [Serializable]
    public class ImportedIntuneSettings
    {
        public ImportedItem[] Items { get; set; }
        public string[] ImportErrors { get; set; }
    }

    /// <summary>One imported catalog setting with the value it is set to.</summary>
    [Serializable]
    public class ImportedItem
    {
        public IntuneSetting Setting { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A catalog setting of a device template or agentless profile with its value.</summary>
    [Serializable]
    public class IntuneDeviceTemplateSetting
    {
        public int Id { get; set; }
        public int TemplateId { get; set; }
        public int SettingCatalogId { get; set; }
        public string SettingId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public string UxBehavior { get; set; }
        public string Options { get; set; }
        public string Value { get; set; }
        public IntuneSettingDependency[] Dependencies { get; set; }

        // The settings-catalog form MicrosoftOnlineServicesController.IntuneDevicesProfiles builds a profile from: the tab the setting
        // shows on and its catalog definition.
        public string TabImplementationId { get; set; }
        public IntuneDeviceTemplateSettingDefinition IntuneSetting { get; set; }
    }

    /// <summary>A template setting's catalog definition: its item id, type, options and child settings (MicrosoftOnlineServicesController.IntuneDevicesProfiles).</summary>
    [Serializable]
    public class IntuneDeviceTemplateSettingDefinition
    {
        public string TemplateItemId { get; set; }
        public string Type { get; set; }
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDeviceProfilePresetValue[] Options { get; set; }
        public IntuneDeviceTemplateSetting[] Children { get; set; }
    }

    /// <summary>An Intune device configuration template (table IntuneDeviceTemplate) with its catalog settings.</summary>
    [Serializable]
    public class IntuneDeviceTemplate
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IntuneSettingsPlatformType Platform { get; set; }
        public bool BaselinePolicy { get; set; }
        public int? UserScopeId { get; set; }
        public IntuneDeviceTemplateSetting[] Settings { get; set; }
    }

    /// <summary>An organization's configuration profile for devices without the agent.</summary>
    [Serializable]
    public class IntuneAgentlessDeviceProfile
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public string Name { get; set; }
        public IntuneSettingsPlatformType Platform { get; set; }
        public IntuneDeviceOwnershipType OwnershipType { get; set; }
        public IntuneDeviceTemplateSetting[] Settings { get; set; }
    }
}
