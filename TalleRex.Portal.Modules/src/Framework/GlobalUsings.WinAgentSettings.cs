// The Windows agent policy editor (ValreLor WinAgentSettingsEdit) names TalleRex.Providers.Base's MapiProfiles so (as OrganizationDeviceSettings.MapiProfileType is typed).
global using MapiProfileType = TalleRex.Providers.WinAgent.MapiProfiles;
