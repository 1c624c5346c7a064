using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.RemoteDesktopServices;
using ChocoPackage = TalleRex.EnterpriseServer.Base.RDS.Chocolatey.ChocoPackage;

namespace TalleRex.Providers.RemoteDesktopServices.WebServices
{
    /// <summary>
    /// RemoteDesktopServices web-service
    /// </summary>
    [ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefix("RemoteDesktopServices")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    public class RemoteDesktopServicesController : ApiController
    {
        private RemoteDesktopServices _service = new RemoteDesktopServices();

        [Route("CreateCollection"), HttpPost]
        public bool CreateCollection([FromBody] CreateCollectionArgs body)
        {
            return _service.CreateCollection(body.organizationId, body.collection, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("EditRdsCollectionSettings"), HttpPost]
        public void EditRdsCollectionSettings([FromBody] EditRdsCollectionSettingsArgs body)
        {
            _service.EditRdsCollectionSettings(body.organizationId, body.collection, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("UpdateRdsCollectionCustomSettings"), HttpPost]
        public void UpdateRdsCollectionCustomSettings([FromBody] RdsCollection collection)
        {
            _service.UpdateRdsCollectionCustomSettings(collection);
        }

        [Route("CheckCollectionDriveMappingGPOExist"), HttpPost]
        public bool CheckCollectionDriveMappingGPOExist([FromBody] CheckCollectionDriveMappingGPOExistArgs body)
        {
            return _service.CheckCollectionDriveMappingGPOExist(body.organizationId, body.collectionName, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("SetRdsCollectionUserProfileDisk"), HttpPost]
        public void SetRdsCollectionUserProfileDisk([FromBody] SetRdsCollectionUserProfileDiskArgs body)
        {
            _service.SetRdsCollectionUserProfileDisk(body.profileDisk, body.collectionName, body.enable);
        }

        [Route("GetRdsUserSessions/{collectionName}"), HttpGet]
        public List<RdsUserSession> GetRdsUserSessions(string collectionName)
        {
            return _service.GetRdsUserSessions(collectionName);
        }

        [Route("AddRdsServersToDeployment"), HttpPost]
        public bool AddRdsServersToDeployment([FromBody] RdsServer[] servers)
        {
            return _service.AddRdsServersToDeployment(servers);
        }

        [Route("GetCollection/{collectionName}"), HttpGet]
        public RdsCollection GetCollection(string collectionName)
        {
            return _service.GetCollection(collectionName);
        }

        [Route("RemoveCollection"), HttpPost]
        public bool RemoveCollection([FromBody] RemoveCollectionArgs body)
        {
            return _service.RemoveCollection(
                body.organizationId, body.collectionName, body.servers, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings
                );
        }

        [Route("SetUsersInCollection"), HttpPost]
        public bool SetUsersInCollection([FromBody] SetUsersInCollectionArgs body)
        {
            return _service.SetUsersInCollection(body.organizationId, body.collectionName, body.users, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("AddSessionHostServerToCollection"), HttpPost]
        public void AddSessionHostServerToCollection([FromBody] AddSessionHostServerToCollectionArgs body)
        {
            _service.AddSessionHostServerToCollection(body.organizationId, body.collectionName, body.server, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("AddSessionHostServersToCollection"), HttpPost]
        public void AddSessionHostServersToCollection([FromBody] AddSessionHostServersToCollectionArgs body)
        {
            _service.AddSessionHostServersToCollection(body.organizationId, body.collectionName, body.servers, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("RemoveSessionHostServerFromCollection"), HttpPost]
        public void RemoveSessionHostServerFromCollection([FromBody] RemoveSessionHostServerFromCollectionArgs body)
        {
            _service.RemoveSessionHostServerFromCollection(body.organizationId, body.collectionName, body.server, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("RemoveSessionHostServersFromCollection"), HttpPost]
        public void RemoveSessionHostServersFromCollection([FromBody] RemoveSessionHostServersFromCollectionArgs body)
        {
            _service.RemoveSessionHostServersFromCollection(body.organizationId, body.collectionName, body.servers, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("SetRDServerNewConnectionAllowed"), HttpPost]
        public void SetRDServerNewConnectionAllowed([FromBody] SetRDServerNewConnectionAllowedArgs body)
        {
            _service.SetRDServerNewConnectionAllowed(body.newConnectionAllowed, body.server);
        }

        [Route("GetRemoteInstalledPrograms"), HttpPost]
        public List<string> GetRemoteInstalledPrograms([FromBody] GetRemoteInstalledProgramsArgs body)
        {
            return _service.GetRemoteInstalledPrograms(body.collectionName, body.servers);
        }

        [Route("GetAvailableRemoteApplications/{collectionName}"), HttpGet]
        public List<StartMenuApp> GetAvailableRemoteApplications(string collectionName)
        {
            return _service.GetAvailableRemoteApplications(collectionName);
        }

        [Route("GetCollectionRemoteApplications/{collectionName}"), HttpGet]
        public List<RemoteApplication> GetCollectionRemoteApplications(string collectionName)
        {
            return _service.GetCollectionRemoteApplications(collectionName);
        }

        [Route("AddRemoteApplication"), HttpPost]
        public bool AddRemoteApplication([FromBody] AddRemoteApplicationArgs body)
        {
            return _service.AddRemoteApplication(body.collectionName, body.remoteApp);
        }

        [Route("AddRemoteApplications"), HttpPost]
        public bool AddRemoteApplications([FromBody] AddRemoteApplicationsArgs body)
        {
            return _service.AddRemoteApplications(body.collectionName, body.remoteApps);
        }

        [Route("RemoveRemoteApplication"), HttpPost]
        public bool RemoveRemoteApplication([FromBody] RemoveRemoteApplicationArgs body)
        {
            return _service.RemoveRemoteApplication(body.collectionName, body.remoteApp);
        }

        [Route("AddSessionHostFeatureToServer/{hostName}"), HttpPost]
        public bool AddSessionHostFeatureToServer(string hostName)
        {
            return _service.AddSessionHostFeatureToServer(hostName);
        }

        [Route("CheckSessionHostFeatureInstallation/{hostName}"), HttpGet]
        public bool CheckSessionHostFeatureInstallation(string hostName)
        {
            return _service.CheckSessionHostFeatureInstallation(hostName);
        }

        [Route("CheckServerAvailability/{hostName}"), HttpGet]
        public bool CheckServerAvailability(string hostName)
        {
            return _service.CheckServerAvailability(hostName);
        }

        [Route("GetDomainName"), HttpGet]
        public string GetDomainName()
        {
            return _service.GetDomainName();
        }

        [Route("InstallChocoPackageOnServer"), HttpPost]
        public void InstallChocoPackageOnServer([FromBody] InstallChocoPackageOnServerArgs body)
        {
            _service.InstallChocoPackageOnServer(body.hostName, body.package);
        }

        [Route("UninstallChocoPackageOnServer"), HttpPost]
        public void UninstallChocoPackageOnServer([FromBody] UninstallChocoPackageOnServerArgs body)
        {
            _service.UninstallChocoPackageOnServer(body.hostName, body.package);
        }

        [Route("UpgradeChocoPackageOnServer"), HttpPost]
        public void UpgradeChocoPackageOnServer([FromBody] UpgradeChocoPackageOnServerArgs body)
        {
            _service.UpgradeChocoPackageOnServer(body.hostName, body.package);
        }

        [Route("GetApplicationUsers/{collectionName}/{applicationName}"), HttpGet]
        public string[] GetApplicationUsers(string collectionName, string applicationName)
        {
            return _service.GetApplicationUsers(collectionName, applicationName);
        }

        [Route("SetApplicationUsers"), HttpPost]
        public bool SetApplicationUsers([FromBody] SetApplicationUsersArgs body)
        {
            return _service.SetApplicationUsers(body.collectionName, body.remoteApp, body.users);
        }

        [Route("CheckRDSServerAvaliable/{hostname}"), HttpGet]
        public bool CheckRDSServerAvaliable(string hostname)
        {
            return _service.CheckRDSServerAvaliable(hostname);
        }

        [Route("GetServersExistingInCollections"), HttpGet]
        public List<string> GetServersExistingInCollections()
        {
            return _service.GetServersExistingInCollections();
        }

        [Route("LogOffRdsUser"), HttpPost]
        public void LogOffRdsUser([FromBody] LogOffRdsUserArgs body)
        {
            _service.LogOffRdsUser(body.unifiedSessionId, body.hostServer );
        }

        [Route("GetRdsCollectionSessionHosts/{collectionName}"), HttpGet]
        public List<string> GetRdsCollectionSessionHosts(string collectionName)
        {
            return _service.GetRdsCollectionSessionHosts(collectionName);
        }

        [Route("GetRdsServerInfo/{serverName}"), HttpGet]
        public RdsServerInfo GetRdsServerInfo(string serverName)
        {
            return _service.GetRdsServerInfo(serverName);
        }

        [Route("GetRdsServerStatus/{serverName}"), HttpGet]
        public string GetRdsServerStatus(string serverName)
        {
            return _service.GetRdsServerStatus(serverName);
        }

        [Route("ShutDownRdsServer/{serverName}"), HttpGet]
        public void ShutDownRdsServer(string serverName)
        {
            _service.ShutDownRdsServer(serverName);
        }

        [Route("RestartRdsServer/{serverName}"), HttpGet]
        public void RestartRdsServer(string serverName)
        {
            _service.RestartRdsServer(serverName);
        }

        [Route("SaveRdsCollectionLocalAdmins"), HttpPost]
        public void SaveRdsCollectionLocalAdmins([FromBody] SaveRdsCollectionLocalAdminsArgs body)
        {
            _service.SaveRdsCollectionLocalAdmins(
                body.users, body.hosts, body.organizationId, body.collectionName, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings
                );
        }

        [Route("GetRdsCollectionLocalAdmins"), HttpPost]
        public List<string> GetRdsCollectionLocalAdmins([FromBody] GetRdsCollectionLocalAdminsArgs body)
        {
            return _service.GetRdsCollectionLocalAdmins(body.organizationId, body.collectionName, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("MoveRdsServerToTenantOU"), HttpPost]
        public void MoveRdsServerToTenantOU([FromBody] MoveRdsServerToTenantOUArgs body)
        {
            _service.MoveRdsServerToTenantOU(body.rdsServer, body.organizationId, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("RemoveRdsServerFromTenantOU"), HttpPost]
        public void RemoveRdsServerFromTenantOU([FromBody] RemoveRdsServerFromTenantOUArgs body)
        {
            _service.RemoveRdsServerFromTenantOU(body.rdsServer, body.organizationId, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("InstallCertificate"), HttpPost]
        public void InstallCertificate([FromBody] InstallCertificateArgs body)
        {
            _service.InstallCertificate(body.certificate, body.password, body.hostNames);
        }

        [Route("MoveSessionHostToRdsOU"), HttpPost]
        public void MoveSessionHostToRdsOU([FromBody] MoveSessionHostToRdsOUArgs body)
        {
            _service.MoveSessionHostToRdsOU(body.rdsServer, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("ApplyGPO"), HttpPost]
        public void ApplyGPO([FromBody] ApplyGPOArgs body)
        {
            _service.ApplyGPO(body.organizationId, body.collectionName, body.serverSettings, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings, body.collection);
        }

        [Route("ShadowSession/{sessionId}/{fqdName}/{control}"), HttpGet]
        public void ShadowSession(string sessionId, string fqdName, bool control)
        {
            _service.ShadowSession(sessionId, fqdName, control);
        }

        [Route("MoveSessionHostsToCollectionOU"), HttpPost]
        public void MoveSessionHostsToCollectionOU([FromBody] MoveSessionHostsToCollectionOUArgs body)
        {
            _service.MoveSessionHostsToCollectionOU(body.servers, body.collectionName, body.organizationId, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("GetExistingCollection/{collectionName}"), HttpGet]
        public ImportedRdsCollection GetExistingCollection(string collectionName)
        {
            return _service.GetExistingCollection(collectionName);
        }

        [Route("ImportCollection"), HttpPost]
        public void ImportCollection([FromBody] ImportCollectionArgs body)
        {
            _service.ImportCollection(body.organizationId, body.collection, body.users, body.resourceUrl, body.microsoftLoginUrl, body.o365Settings);
        }

        [Route("SendMessage"), HttpPost]
        public void SendMessage([FromBody] SendMessageArgs body)
        {
            _service.SendMessage(body.recipients, body.text);
        }

        [Route("RemoveRDServer"), HttpPost]
        public bool RemoveRDServer([FromBody] RdsServer server)
        {
            return _service.RemoveRDServer(server);
        }

        [Route("GetServerNetBiosName/{fqdName}"), HttpGet]
        public string GetServerNetBiosName(string fqdName)
        {
            return _service.GetServerNetBiosName(fqdName);
        }

        [Route("GetServerIp/{serverName}"), HttpGet]
        public string GetServerIp(string serverName)
        {
            return _service.GetServerIp(serverName);
        }

        [FromBody]
        public class CreateCollectionArgs
        {
            public string organizationId { get; set; }
            public RdsCollection collection;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class EditRdsCollectionSettingsArgs
        {
            public string organizationId { get; set; }
            public RdsCollection collection;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class CheckCollectionDriveMappingGPOExistArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }
    
        [FromBody]
        public class SetRdsCollectionUserProfileDiskArgs
        {
            public string collectionName { get; set; }
            public RdsCollectionProfileDisk profileDisk;
            public bool enable;
        }

        [FromBody]
        public class RemoveCollectionArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public List<RdsServer> servers { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class SetUsersInCollectionArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public List<string> users { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class AddSessionHostServerToCollectionArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public RdsServer server;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class AddSessionHostServersToCollectionArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public List<RdsServer> servers { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class RemoveSessionHostServerFromCollectionArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public RdsServer server;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class RemoveSessionHostServersFromCollectionArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public List<RdsServer> servers { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class SetRDServerNewConnectionAllowedArgs
        {
            public bool newConnectionAllowed;
            public RdsServer server;
        }

        [FromBody]
        public class GetRemoteInstalledProgramsArgs
        {
            public string collectionName { get; set; }
            public string[] servers { get; set; }
        }

        [FromBody]
        public class AddRemoteApplicationArgs
        {
            public string collectionName { get; set; }
            public RemoteApplication remoteApp;
        }

        [FromBody]
        public class AddRemoteApplicationsArgs
        {
            public string collectionName { get; set; }
            public List<RemoteApplication> remoteApps { get; set; }
        }

        [FromBody]
        public class RemoveRemoteApplicationArgs
        {
            public string collectionName { get; set; }
            public RemoteApplication remoteApp;
        }

        [FromBody]
        public class InstallChocoPackageOnServerArgs
        {
            public string hostName { get; set; }
            public ChocoPackage package;
        }

        [FromBody]
        public class UninstallChocoPackageOnServerArgs
        {
            public string hostName { get; set; }
            public ChocoPackage package;
        }

        [FromBody]
        public class UpgradeChocoPackageOnServerArgs
        {
            public string hostName { get; set; }
            public ChocoPackage package;
        }

        [FromBody]
        public class SetApplicationUsersArgs
        {
            public string collectionName { get; set; }
            public RemoteApplication remoteApp;
            public string[] users { get; set; }
        }

        [FromBody]
        public class LogOffRdsUserArgs
        {
            public string unifiedSessionId { get; set; }
            public string hostServer { get; set; }
        }

        [FromBody]
        public class SaveRdsCollectionLocalAdminsArgs
        {
            public List<string> users { get; set; }
            public List<string> hosts { get; set; }
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class GetRdsCollectionLocalAdminsArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class MoveRdsServerToTenantOUArgs
        {
            public string organizationId { get; set; }
            public RdsServer rdsServer;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class RemoveRdsServerFromTenantOUArgs
        {
            public string organizationId { get; set; }
            public RdsServer rdsServer;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class InstallCertificateArgs
        {
            public byte[] certificate { get; set; }
            public string password { get; set; }
            public List<string> hostNames { get; set; }
        }

        [FromBody]
        public class MoveSessionHostToRdsOUArgs
        {
            public RdsServer rdsServer;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class ApplyGPOArgs
        {
            public string organizationId { get; set; }
            public string collectionName { get; set; }
            public RdsServerSettings serverSettings;
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
            public RdsCollection collection;
        }

        [FromBody]
        public class MoveSessionHostsToCollectionOUArgs
        {
            public List<RdsServer> servers { get; set; }
            public string collectionName { get; set; }
            public string organizationId { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class ImportCollectionArgs
        {
            public string organizationId { get; set; }
            public RdsCollection collection;
            public List<string> users { get; set; }
            public string resourceUrl { get; set; }
            public string microsoftLoginUrl { get; set; }
            public OrganizationO365Settings o365Settings;
        }

        [FromBody]
        public class SendMessageArgs
        {
            public List<RdsMessageRecipient> recipients { get; set; }
            public string text { get; set; }
        }
    }
}
