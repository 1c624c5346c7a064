// The device screens name DeviceType, OrganizationDeviceSettings, FirewallCommand, WriteLogCommandLogType (and IntuneCompliantStatus) through "TalleRex.Providers.WinAgent(.Commands)", where TalleRex.Providers.Base holds a
// second copy of each; esWindowsAgent (TalleRex.EnterpriseServer.Client) takes and answers the TalleRex.EnterpriseServer.Base.WindowsAgent(.Base/.Commands) copy.
// One alias a type points the callers at that copy (as GlobalUsings.cs does for the others).
global using DeviceType = TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType;
global using OrganizationDeviceSettings = TalleRex.EnterpriseServer.Base.WindowsAgent.Base.OrganizationDeviceSettings;
global using FirewallCommand = TalleRex.EnterpriseServer.Base.WindowsAgent.Base.FirewallCommand;
global using WriteLogCommandLogType = TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.WriteLogCommandLogType;
global using IntuneCompliantStatus = TalleRex.EnterpriseServer.Base.WindowsAgent.IntuneCompliantStatus;
global using SetFirewallStatusCommand = TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.SetFirewallStatusCommand;
