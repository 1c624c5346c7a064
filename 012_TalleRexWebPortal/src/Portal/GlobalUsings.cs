// The portal's files name the enterprise server's account types (UserInfo, UserSettings, ...) through
// "using TalleRex.EnterpriseServer;"; 010 holds them in TalleRex.EnterpriseServer.Base.Users.
global using TalleRex.EnterpriseServer.Base.Users;
// The controllers create the enterprise-server proxies ("new esOrganizations()") under "using TalleRex.EnterpriseServer;";
// the one copy of each is 021/Client's, in TalleRex.EnterpriseServer.Client.
global using TalleRex.EnterpriseServer.Client;
// ... and the system settings (SystemSettings) that esSystem answers with, in TalleRex.EnterpriseServer.Base.System.
global using TalleRex.EnterpriseServer.Base.System;
