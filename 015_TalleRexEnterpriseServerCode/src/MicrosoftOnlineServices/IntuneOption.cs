// IntuneOption is the name MicrosoftOnlineServicesController (.22, .WindowsAutopilot) and the Windows agent's
// template code give 013's SettingOption (an Intune setting definition's option: ItemId, DisplayName, OptionValue),
// the JSON they read back from a stored setting's Options (s16mosc).
global using IntuneOption = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.SettingOption;
