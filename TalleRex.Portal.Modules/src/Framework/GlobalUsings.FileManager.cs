// The file manager's settings (FileManagerDataTable) through `using TalleRex.EnterpriseServer;`, where an older copy stood;
// the one copy is in TalleRex.EnterpriseServer.Base.System (what esFiles.GetFileManagerSettings answers).
global using SystemSettings = TalleRex.EnterpriseServer.Base.System.SystemSettings;
