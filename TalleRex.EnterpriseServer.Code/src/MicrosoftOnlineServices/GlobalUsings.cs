// Names that MicrosoftOnlineServicesController's parts and the Windows agent's template code give types that stand
// under another name:
// - IntuneOption (.IntuneDevicesProfiles, .WindowsAutopilot, WindowsAgentController.IntuneCatalogSettings, DevicesTemplateReportManager): TalleRex.Providers.Base's SettingOption,
//   an Intune setting definition's option (ItemId, DisplayName, OptionValue), the JSON they read back from a stored
//   setting's Options;
// - MicrosoftDefenderIncidentsModel (.SecurityAndDefenderIncidents): TalleRex.Providers.Base's MicrosoftDefenderIncidents, the provider's page of Defender incidents.
global using IntuneOption = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SettingOption;
global using MicrosoftDefenderIncidentsModel = TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi.MicrosoftDefenderIncidents;
