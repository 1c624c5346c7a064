// The Windows agent policy editor (ValreLor WinAgentSettingsEdit) names 013's MapiProfiles so (as OrganizationDeviceSettings.MapiProfileType is typed).
global using MapiProfileType = TalleRex.Providers.WinAgent.MapiProfiles;
