// The Remote Desktop Services contract that the server agent's "RemoteDesktopServices" service casts its provider to;
// its members are the calls of that service (the same as TalleRex.Server's controller and TalleRex.CoreEsToServerProxy's proxy make).
// It lives here and not in TalleRex.Providers.Base because it names ChocoPackage, which TalleRex.EnterpriseServer.Base declares. No RDS provider implements it.
using System.Collections.Generic;
using ChocoPackage = TalleRex.EnterpriseServer.Base.RDS.Chocolatey.ChocoPackage;
using TalleRex.Providers.Base.RemoteDesktopServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.RemoteDesktopServices
{
    public interface IRemoteDesktopServices
    {
        bool CreateCollection(string organizationId, RdsCollection collection, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void EditRdsCollectionSettings(string organizationId, RdsCollection collection, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void UpdateRdsCollectionCustomSettings(RdsCollection collection);
        bool CheckCollectionDriveMappingGPOExist(string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void SetRdsCollectionUserProfileDisk(RdsCollectionProfileDisk profileDisk, string collectionName, bool enable);
        List<RdsUserSession> GetRdsUserSessions(string collectionName);
        bool AddRdsServersToDeployment(RdsServer[] servers);
        RdsCollection GetCollection(string collectionName);
        bool RemoveCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        bool SetUsersInCollection(string organizationId, string collectionName, List<string> users, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void AddSessionHostServerToCollection(string organizationId, string collectionName, RdsServer server, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void AddSessionHostServersToCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void RemoveSessionHostServerFromCollection(string organizationId, string collectionName, RdsServer server, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void RemoveSessionHostServersFromCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void SetRDServerNewConnectionAllowed(bool newConnectionAllowed, RdsServer server);
        List<string> GetRemoteInstalledPrograms(string collectionName, string[] servers);
        List<StartMenuApp> GetAvailableRemoteApplications(string collectionName);
        List<RemoteApplication> GetCollectionRemoteApplications(string collectionName);
        bool AddRemoteApplication(string collectionName, RemoteApplication remoteApp);
        bool AddRemoteApplications(string collectionName, List<RemoteApplication> remoteApps);
        bool RemoveRemoteApplication(string collectionName, RemoteApplication remoteApp);
        bool AddSessionHostFeatureToServer(string hostName);
        bool CheckSessionHostFeatureInstallation(string hostName);
        bool CheckServerAvailability(string hostName);
        string GetDomainName();
        void InstallChocoPackageOnServer(string hostName, ChocoPackage package);
        void UninstallChocoPackageOnServer(string hostName, ChocoPackage package);
        void UpgradeChocoPackageOnServer(string hostName, ChocoPackage package);
        string[] GetApplicationUsers(string collectionName, string applicationName);
        bool SetApplicationUsers(string collectionName, RemoteApplication remoteApp, string[] users);
        bool CheckRDSServerAvaliable(string hostname);
        List<string> GetServersExistingInCollections();
        void LogOffRdsUser(string unifiedSessionId, string hostServer);
        List<string> GetRdsCollectionSessionHosts(string collectionName);
        RdsServerInfo GetRdsServerInfo(string serverName);
        string GetRdsServerStatus(string serverName);
        void ShutDownRdsServer(string serverName);
        void RestartRdsServer(string serverName);
        void SaveRdsCollectionLocalAdmins(List<string> users, List<string> hosts, string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        List<string> GetRdsCollectionLocalAdmins(string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void MoveRdsServerToTenantOU(RdsServer rdsServer, string organizationId, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void RemoveRdsServerFromTenantOU(RdsServer rdsServer, string organizationId, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void InstallCertificate(byte[] certificate, string password, List<string> hostNames);
        void MoveSessionHostToRdsOU(RdsServer rdsServer, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void ApplyGPO(string organizationId, string collectionName, RdsServerSettings serverSettings, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings, RdsCollection collection);
        void ShadowSession(string sessionId, string fqdName, bool control);
        void MoveSessionHostsToCollectionOU(List<RdsServer> servers, string collectionName, string organizationId, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        ImportedRdsCollection GetExistingCollection(string collectionName);
        void ImportCollection(string organizationId, RdsCollection collection, List<string> users, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings);
        void SendMessage(List<RdsMessageRecipient> recipients, string text);
        bool RemoveRDServer(RdsServer server);
        string GetServerNetBiosName(string fqdName);
        string GetServerIp(string serverName);
    }
}
