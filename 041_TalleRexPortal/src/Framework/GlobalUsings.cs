// The portal's files name the enterprise server's account types (UserInfo, UserSettings, ...) through
// "using TalleRex.EnterpriseServer;"; 010 holds them in TalleRex.EnterpriseServer.Base.Users.
global using TalleRex.EnterpriseServer.Base.Users;
