// The TalleRex.Providers.Base web models esWebServers names without a using (TalleRex.EnterpriseServer's esWebServersController takes them under the same aliases).
global using WebVirtualDirectory = TalleRex.Providers.Web.WebVirtualDirectory;
global using WebFolder = TalleRex.Providers.Web.WebFolder;
global using WebUser = TalleRex.Providers.Web.WebUser;
global using WebGroup = TalleRex.Providers.Web.WebGroup;
global using LetsEncryptResult = TalleRex.Providers.ResultObjects.LetsEncryptResult;
