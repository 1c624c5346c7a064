// The "RemoteDesktopServices" service that TalleRex.Server's RemoteDesktopServicesController creates with `new RemoteDesktopServices()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.RemoteDesktopServices;
using ChocoPackage = TalleRex.EnterpriseServer.Base.RDS.Chocolatey.ChocoPackage;

namespace TalleRex.Providers.RemoteDesktopServices.WebServices
{
    public class RemoteDesktopServices : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.RemoteDesktopServices.IRemoteDesktopServices RemoteDesktopServicesProvider
        {
            get { return (TalleRex.Providers.RemoteDesktopServices.IRemoteDesktopServices)Provider; }
        }

        public bool CreateCollection(string organizationId, RdsCollection collection, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateCollection", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.CreateCollection(organizationId, collection, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EditRdsCollectionSettings(string organizationId, RdsCollection collection, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EditRdsCollectionSettings", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.EditRdsCollectionSettings(organizationId, collection, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' EditRdsCollectionSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EditRdsCollectionSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateRdsCollectionCustomSettings(RdsCollection collection)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateRdsCollectionCustomSettings", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.UpdateRdsCollectionCustomSettings(collection);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateRdsCollectionCustomSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateRdsCollectionCustomSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckCollectionDriveMappingGPOExist(string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckCollectionDriveMappingGPOExist", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.CheckCollectionDriveMappingGPOExist(organizationId, collectionName, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckCollectionDriveMappingGPOExist", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckCollectionDriveMappingGPOExist", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetRdsCollectionUserProfileDisk(RdsCollectionProfileDisk profileDisk, string collectionName, bool enable)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRdsCollectionUserProfileDisk", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.SetRdsCollectionUserProfileDisk(profileDisk, collectionName, enable);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRdsCollectionUserProfileDisk", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRdsCollectionUserProfileDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<RdsUserSession> GetRdsUserSessions(string collectionName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRdsUserSessions", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetRdsUserSessions(collectionName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRdsUserSessions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRdsUserSessions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool AddRdsServersToDeployment(RdsServer[] servers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddRdsServersToDeployment", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.AddRdsServersToDeployment(servers);
                TalleRex.Core.Log.WriteEnd("'{0}' AddRdsServersToDeployment", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddRdsServersToDeployment", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RdsCollection GetCollection(string collectionName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCollection", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetCollection(collectionName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool RemoveCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveCollection", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.RemoveCollection(organizationId, collectionName, servers, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool SetUsersInCollection(string organizationId, string collectionName, List<string> users, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUsersInCollection", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.SetUsersInCollection(organizationId, collectionName, users, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUsersInCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUsersInCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddSessionHostServerToCollection(string organizationId, string collectionName, RdsServer server, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddSessionHostServerToCollection", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.AddSessionHostServerToCollection(organizationId, collectionName, server, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' AddSessionHostServerToCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddSessionHostServerToCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddSessionHostServersToCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddSessionHostServersToCollection", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.AddSessionHostServersToCollection(organizationId, collectionName, servers, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' AddSessionHostServersToCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddSessionHostServersToCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveSessionHostServerFromCollection(string organizationId, string collectionName, RdsServer server, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveSessionHostServerFromCollection", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.RemoveSessionHostServerFromCollection(organizationId, collectionName, server, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveSessionHostServerFromCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveSessionHostServerFromCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveSessionHostServersFromCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveSessionHostServersFromCollection", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.RemoveSessionHostServersFromCollection(organizationId, collectionName, servers, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveSessionHostServersFromCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveSessionHostServersFromCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetRDServerNewConnectionAllowed(bool newConnectionAllowed, RdsServer server)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRDServerNewConnectionAllowed", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.SetRDServerNewConnectionAllowed(newConnectionAllowed, server);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRDServerNewConnectionAllowed", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRDServerNewConnectionAllowed", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<string> GetRemoteInstalledPrograms(string collectionName, string[] servers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRemoteInstalledPrograms", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetRemoteInstalledPrograms(collectionName, servers);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRemoteInstalledPrograms", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRemoteInstalledPrograms", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<StartMenuApp> GetAvailableRemoteApplications(string collectionName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAvailableRemoteApplications", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetAvailableRemoteApplications(collectionName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetAvailableRemoteApplications", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAvailableRemoteApplications", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<RemoteApplication> GetCollectionRemoteApplications(string collectionName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCollectionRemoteApplications", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetCollectionRemoteApplications(collectionName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCollectionRemoteApplications", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCollectionRemoteApplications", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool AddRemoteApplication(string collectionName, RemoteApplication remoteApp)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddRemoteApplication", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.AddRemoteApplication(collectionName, remoteApp);
                TalleRex.Core.Log.WriteEnd("'{0}' AddRemoteApplication", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddRemoteApplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool AddRemoteApplications(string collectionName, List<RemoteApplication> remoteApps)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddRemoteApplications", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.AddRemoteApplications(collectionName, remoteApps);
                TalleRex.Core.Log.WriteEnd("'{0}' AddRemoteApplications", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddRemoteApplications", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool RemoveRemoteApplication(string collectionName, RemoteApplication remoteApp)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRemoteApplication", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.RemoveRemoteApplication(collectionName, remoteApp);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRemoteApplication", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRemoteApplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool AddSessionHostFeatureToServer(string hostName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddSessionHostFeatureToServer", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.AddSessionHostFeatureToServer(hostName);
                TalleRex.Core.Log.WriteEnd("'{0}' AddSessionHostFeatureToServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddSessionHostFeatureToServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckSessionHostFeatureInstallation(string hostName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckSessionHostFeatureInstallation", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.CheckSessionHostFeatureInstallation(hostName);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckSessionHostFeatureInstallation", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckSessionHostFeatureInstallation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckServerAvailability(string hostName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckServerAvailability", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.CheckServerAvailability(hostName);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckServerAvailability", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckServerAvailability", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetDomainName()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDomainName", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetDomainName();
                TalleRex.Core.Log.WriteEnd("'{0}' GetDomainName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDomainName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallChocoPackageOnServer(string hostName, ChocoPackage package)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallChocoPackageOnServer", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.InstallChocoPackageOnServer(hostName, package);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallChocoPackageOnServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallChocoPackageOnServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UninstallChocoPackageOnServer(string hostName, ChocoPackage package)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UninstallChocoPackageOnServer", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.UninstallChocoPackageOnServer(hostName, package);
                TalleRex.Core.Log.WriteEnd("'{0}' UninstallChocoPackageOnServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UninstallChocoPackageOnServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpgradeChocoPackageOnServer(string hostName, ChocoPackage package)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpgradeChocoPackageOnServer", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.UpgradeChocoPackageOnServer(hostName, package);
                TalleRex.Core.Log.WriteEnd("'{0}' UpgradeChocoPackageOnServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpgradeChocoPackageOnServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetApplicationUsers(string collectionName, string applicationName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetApplicationUsers", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetApplicationUsers(collectionName, applicationName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetApplicationUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetApplicationUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool SetApplicationUsers(string collectionName, RemoteApplication remoteApp, string[] users)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetApplicationUsers", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.SetApplicationUsers(collectionName, remoteApp, users);
                TalleRex.Core.Log.WriteEnd("'{0}' SetApplicationUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetApplicationUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool CheckRDSServerAvaliable(string hostname)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckRDSServerAvaliable", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.CheckRDSServerAvaliable(hostname);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckRDSServerAvaliable", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckRDSServerAvaliable", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<string> GetServersExistingInCollections()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServersExistingInCollections", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetServersExistingInCollections();
                TalleRex.Core.Log.WriteEnd("'{0}' GetServersExistingInCollections", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServersExistingInCollections", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void LogOffRdsUser(string unifiedSessionId, string hostServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' LogOffRdsUser", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.LogOffRdsUser(unifiedSessionId, hostServer);
                TalleRex.Core.Log.WriteEnd("'{0}' LogOffRdsUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' LogOffRdsUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<string> GetRdsCollectionSessionHosts(string collectionName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRdsCollectionSessionHosts", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetRdsCollectionSessionHosts(collectionName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRdsCollectionSessionHosts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRdsCollectionSessionHosts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RdsServerInfo GetRdsServerInfo(string serverName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRdsServerInfo", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetRdsServerInfo(serverName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRdsServerInfo", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRdsServerInfo", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetRdsServerStatus(string serverName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRdsServerStatus", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetRdsServerStatus(serverName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRdsServerStatus", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRdsServerStatus", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ShutDownRdsServer(string serverName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShutDownRdsServer", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.ShutDownRdsServer(serverName);
                TalleRex.Core.Log.WriteEnd("'{0}' ShutDownRdsServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShutDownRdsServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RestartRdsServer(string serverName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RestartRdsServer", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.RestartRdsServer(serverName);
                TalleRex.Core.Log.WriteEnd("'{0}' RestartRdsServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RestartRdsServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SaveRdsCollectionLocalAdmins(List<string> users, List<string> hosts, string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SaveRdsCollectionLocalAdmins", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.SaveRdsCollectionLocalAdmins(users, hosts, organizationId, collectionName, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' SaveRdsCollectionLocalAdmins", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SaveRdsCollectionLocalAdmins", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<string> GetRdsCollectionLocalAdmins(string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRdsCollectionLocalAdmins", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetRdsCollectionLocalAdmins(organizationId, collectionName, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRdsCollectionLocalAdmins", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRdsCollectionLocalAdmins", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveRdsServerToTenantOU(RdsServer rdsServer, string organizationId, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveRdsServerToTenantOU", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.MoveRdsServerToTenantOU(rdsServer, organizationId, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveRdsServerToTenantOU", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveRdsServerToTenantOU", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveRdsServerFromTenantOU(RdsServer rdsServer, string organizationId, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRdsServerFromTenantOU", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.RemoveRdsServerFromTenantOU(rdsServer, organizationId, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRdsServerFromTenantOU", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRdsServerFromTenantOU", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallCertificate(byte[] certificate, string password, List<string> hostNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallCertificate", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.InstallCertificate(certificate, password, hostNames);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallCertificate", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallCertificate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveSessionHostToRdsOU(RdsServer rdsServer, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveSessionHostToRdsOU", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.MoveSessionHostToRdsOU(rdsServer, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveSessionHostToRdsOU", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveSessionHostToRdsOU", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ApplyGPO(string organizationId, string collectionName, RdsServerSettings serverSettings, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings, RdsCollection collection)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ApplyGPO", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.ApplyGPO(organizationId, collectionName, serverSettings, resourceUrl, microsoftLoginUrl, o365Settings, collection);
                TalleRex.Core.Log.WriteEnd("'{0}' ApplyGPO", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ApplyGPO", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ShadowSession(string sessionId, string fqdName, bool control)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShadowSession", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.ShadowSession(sessionId, fqdName, control);
                TalleRex.Core.Log.WriteEnd("'{0}' ShadowSession", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShadowSession", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void MoveSessionHostsToCollectionOU(List<RdsServer> servers, string collectionName, string organizationId, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveSessionHostsToCollectionOU", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.MoveSessionHostsToCollectionOU(servers, collectionName, organizationId, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveSessionHostsToCollectionOU", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveSessionHostsToCollectionOU", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ImportedRdsCollection GetExistingCollection(string collectionName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetExistingCollection", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetExistingCollection(collectionName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetExistingCollection", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetExistingCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ImportCollection(string organizationId, RdsCollection collection, List<string> users, string resourceUrl, string microsoftLoginUrl, OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ImportCollection", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.ImportCollection(organizationId, collection, users, resourceUrl, microsoftLoginUrl, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' ImportCollection", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ImportCollection", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SendMessage(List<RdsMessageRecipient> recipients, string text)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SendMessage", ProviderSettings.ProviderName);
                RemoteDesktopServicesProvider.SendMessage(recipients, text);
                TalleRex.Core.Log.WriteEnd("'{0}' SendMessage", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SendMessage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool RemoveRDServer(RdsServer server)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRDServer", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.RemoveRDServer(server);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRDServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRDServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetServerNetBiosName(string fqdName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServerNetBiosName", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetServerNetBiosName(fqdName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetServerNetBiosName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServerNetBiosName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetServerIp(string serverName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServerIp", ProviderSettings.ProviderName);
                var result = RemoteDesktopServicesProvider.GetServerIp(serverName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetServerIp", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServerIp", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
