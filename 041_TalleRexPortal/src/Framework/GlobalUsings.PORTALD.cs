// The licence screen's common settings (Licensing.ascx) through `using TalleRex.EnterpriseServer;`, where an older copy
// stood; the one copy is in TalleRex.EnterpriseServer.Base.System.
global using LicenseCommonSettings = TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings;
