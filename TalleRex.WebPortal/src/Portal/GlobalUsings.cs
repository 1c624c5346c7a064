// The portal's files name the enterprise server's account types (UserInfo, UserSettings, ...) through
// "using TalleRex.EnterpriseServer;"; TalleRex.EnterpriseServer.Base holds them in TalleRex.EnterpriseServer.Base.Users.
global using TalleRex.EnterpriseServer.Base.Users;
// The controllers create the enterprise-server proxies ("new esOrganizations()") under "using TalleRex.EnterpriseServer;";
// the one copy of each is TalleRex.EnterpriseServer.Client's, in TalleRex.EnterpriseServer.Client.
global using TalleRex.EnterpriseServer.Client;
// ... and the system settings (SystemSettings) that esSystem answers with, in TalleRex.EnterpriseServer.Base.System.
global using TalleRex.EnterpriseServer.Base.System;
// Models the controllers name through the old SOAP proxies' namespace ("TalleRex.EnterpriseServer", ...); TalleRex.EnterpriseServer.Base and TalleRex.Providers.Base
// hold them under ".Base.". One alias a type, so that no name the files already import becomes ambiguous.
global using PackageContext = TalleRex.EnterpriseServer.Base.Packages.PackageContext;
global using QuotaValueInfo = TalleRex.EnterpriseServer.Base.Packages.QuotaValueInfo;
global using FederationExternalAccessType = TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType;
global using AlertType = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertType;
global using UserRole = TalleRex.EnterpriseServer.Base.Users.UserRole;
global using BackgroundTaskLogRecord = TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord;
global using BackgroundTask = TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask;
// TalleRex.Providers.Base holds a second copy of the Azure resource models and Office 365 licence under TalleRex.Providers.* (OltpAzureRM.cs,
// the provider's own), and server-side subclasses of the account types (Common/LayerJoins.cs); the proxies hand back the
// Base classes.
global using AzureResourceGroup = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureResourceGroup;
global using AzureActivityItem = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureActivityItem;
global using AzureVirtualNetwork = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork;
global using AzureSubnet = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureSubnet;
global using AzureUserRoleAssignment = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment;
global using AzureRoleDefinition = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition;
global using O365UserLicense = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense;
global using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
