// The portal's files name the enterprise server's account types (UserInfo, UserSettings, ...) through
// "using TalleRex.EnterpriseServer;"; 010 holds them in TalleRex.EnterpriseServer.Base.Users.
global using TalleRex.EnterpriseServer.Base.Users;
// The controllers create the enterprise-server proxies ("new esOrganizations()") under "using TalleRex.EnterpriseServer;";
// the one copy of each is 021/Client's, in TalleRex.EnterpriseServer.Client.
global using TalleRex.EnterpriseServer.Client;
// ... and the system settings (SystemSettings) that esSystem answers with, in TalleRex.EnterpriseServer.Base.System.
global using TalleRex.EnterpriseServer.Base.System;
// Models the controllers name through the old SOAP proxies' namespace ("TalleRex.EnterpriseServer", ...); 010 and 013
// hold them under ".Base.". One alias a type, so that no name the files already import becomes ambiguous.
global using PackageContext = TalleRex.EnterpriseServer.Base.Packages.PackageContext;
global using QuotaValueInfo = TalleRex.EnterpriseServer.Base.Packages.QuotaValueInfo;
global using FederationExternalAccessType = TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType;
global using AlertType = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.AlertType;
global using UserRole = TalleRex.EnterpriseServer.Base.Users.UserRole;
global using BackgroundTaskLogRecord = TalleRex.EnterpriseServer.Base.Tasks.BackgroundTaskLogRecord;
global using BackgroundTask = TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask;
