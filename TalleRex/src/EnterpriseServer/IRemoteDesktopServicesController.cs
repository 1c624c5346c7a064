/*
 * Declares the enterprise-server contract for Remote Desktop Services: collections, session host
 * servers, user and local-admin assignments, remote applications, certificates, setup letters,
 * server and RDP settings, messages, and Chocolatey sources and package operations. Most calls are
 * scoped by an organization item id, a collection id or a server id. Several host-level calls take
 * a nullable server id and Azure service id instead. Paged queries share one filter, sort and
 * row-window parameter set, and most changes report their outcome through ResultObject.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Providers.Base.RemoteDesktopServices;
using TalleRex.Core.Common.Providers.Base.RemoteDesktopServices.Chocolatey;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.RDS;
using TalleRex.CoreEnterpriseServer.Base.RDS.Chocolatey;
using HostedSolution = TalleRex.Core.Common.HostedSolution;
using RdsUsersReport = TalleRex.CoreEnterpriseServer.Base.RDS.RDSUsersReport;

namespace TalleRex.EnterpriseServer
{
    public interface IRemoteDesktopServicesController
    {
        // General

        int GetRemoteDesktopServiceId(int itemId);

        RdsCollection GetRdsCollection(int collectionId);

        RdsCollectionSettings GetRdsCollectionSettings(int collectionId);

        RdsCollectionProfileDisk GetRdsCollectionProfileDisk(int collectionId);

        /// <summary>
        /// The profile disk settings and the enable flag are passed separately, so a call can carry
        /// settings while the flag is false.
        /// </summary>
        ResultObject SetRdsCollectionProfileDisk(int itemId, RdsCollectionProfileDisk profileDisk, bool enable);

        // Collection




        #region Collections

        List<RdsCollection> GetOrganizationRdsCollections(int itemId);

        int AddRdsCollection(int itemId, RdsCollection collection);

        /// <summary>
        /// This and EditRdsCollectionSettings take the same full RdsCollection, so the method
        /// called is what tells a general edit from a settings edit.
        /// </summary>
        ResultObject EditRdsCollection(int itemId, RdsCollection collection);

        ResultObject EditRdsCollectionSettings(int itemId, RdsCollection collection);

        /// <summary>
        /// Paged queries take filterColumn and filterValue as a filter pair, sortColumn for
        /// ordering, and startRow with maximumRows as the window of rows to return.
        /// </summary>
        RdsCollectionPaged GetRdsCollectionsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        ResultObject RemoveRdsCollection(int itemId, RdsCollection collection);

        /// <summary>
        /// Takes both the collection name and its id, so callers must pass values that refer to the
        /// same collection.
        /// </summary>
        List<StartMenuApp> GetAvailableRemoteApplications(int itemId, string collectionName, int collectionId);

        List<string> GetRemoteInstalledApplications(int itemId, string collectionName, int collectionId);

        /// <summary>
        /// Has no item or package parameter, unlike the organization and package variants in the
        /// next region.
        /// </summary>
        RdsServersPaged GetRdsServersPaged(
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows);

        #endregion



        // Session hosts

        #region Session Hosts

        List<RdsUserSession> GetRdsUserSessions(int? collectionId, int? itemId);

        /// <summary>
        /// Scoped by package id, while GetOrganizationFreeRdsServersPaged below is scoped by
        /// organization item id.
        /// </summary>
        RdsServersPaged GetFreeRdsServersPaged(
            int packageId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows);

        /// <summary>
        /// The collection id is nullable, so the same call serves organization-wide and
        /// single-collection listings.
        /// </summary>
        RdsServersPaged GetOrganizationRdsServersPaged(int itemId, int? collectionId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows);

        RdsServersPaged GetOrganizationFreeRdsServersPaged(
            int itemId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows);

        RdsServer GetRdsServer(int rdsSeverId);

        /// <summary>
        /// The server parameter is spelled rdsSeverId here and in GetRdsServer, and callers must
        /// use that name for named arguments.
        /// </summary>
        ResultObject SetRDServerNewConnectionAllowed(int itemId, bool newConnectionAllowed, int rdsSeverId);

        List<RdsServer> GetCollectionRdsServers(int collectionId);

        List<RdsServer> GetOrganizationRdsServers(int itemId);

        /// <summary>
        /// The item id is nullable, so a server can be added without naming an organization.
        /// </summary>
        ResultObject AddRdsServer(RdsServer rdsServer, int? itemId);

        /// <summary>
        /// Servers are handled at three levels: the general pool, an organization and a collection.
        /// The collection calls take full RdsServer and RdsCollection objects, while the
        /// organization calls take ids.
        /// </summary>
        ResultObject AddRdsServerToCollection(int itemId, RdsServer rdsServer, RdsCollection rdsCollection);

        ResultObject AddRdsServerToOrganization(int itemId, int serverId);

        ResultObject RemoveRdsServer(int rdsServerId);

        ResultObject RemoveRdsServerFromCollection(int itemId, RdsServer rdsServer, RdsCollection rdsCollection);

        ResultObject RemoveRdsServerFromOrganization(int itemId, int rdsServerId);

        ResultObject UpdateRdsServer(RdsServer rdsServer);

        
        #endregion

        #region Chocolatey sessions

        /// <summary>
        /// The nullable operationType adds an optional filter to the usual paging parameters, and
        /// the collection variant below takes the same set.
        /// </summary>
        ChocoApplicationsPaged GetRdsServerChocoApplications(
            int serverId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows,
            ChocoOperationType? operationType);

        ChocoApplicationsPaged GetRdsCollectionChocoApplications(
            int collectionId,
            string filterColumn,
            string filterValue,
            string sortColumn,
            int startRow,
            int maximumRows,
            ChocoOperationType? operationType);

        /// <summary>
        /// Install, uninstall and upgrade each come as a pair: one package on one server, or an
        /// array of packages on the servers of one collection.
        /// </summary>
        ResultObject InstallChocoPackageOnRdsServer(int serverId, int packageId);
        ResultObject InstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds);
        ResultObject UninstallChocoPackageOnRdsServer(int serverId, int packageId);
        ResultObject UninstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds);
        ResultObject UpgradeChocoPackageOnRdsServer(int serverId, int packageId);
        ResultObject UpgradeChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds);

        #endregion

        // User assignments

        #region User assignments

        List<HostedSolution.OrganizationUser> GetRdsCollectionUsers(int collectionId);

        HostedSolution.OrganizationUsersPaged GetRdsCollectionUsersPaged(int collectionId, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Takes no user list, only the item and collection ids.
        /// </summary>
        ResultObject SetUsersToRdsCollection(int itemId, int collectionId);

        void RdsCollectionUsersResetParams(int collectionId);

        /// <summary>
        /// The onSave flag is the only thing that varies this reset call beyond the collection id.
        /// </summary>
        void RDSCollectionUsersResetLocalAdmins(int collectionId, bool onSave);

        HostedSolution.ExchangeOrganizationExt[] GetAzureConnectedOrganizations();

        /// <summary>
        /// The add and mark-for-deletion calls for users and local admins all take a collection id
        /// plus a list of organization users and return nothing.
        /// </summary>
        void AddNewRdsCollectionUsers(int collectionId, List<HostedSolution.OrganizationUser> users);

        void AddNewRdsLocalAdmins(int collectionId, List<HostedSolution.OrganizationUser> users);

        void RDSCollectionUsersMarkForDeletion(int collectionId, List<HostedSolution.OrganizationUser> users);

        void RDSLocalAdminsMarkForDeletion(int collectionId, List<HostedSolution.OrganizationUser> users);

        ResultObject AddRemoteApplicationToCollection(int itemId, RdsCollection collection, RemoteApplication application);

        /// <summary>
        /// Identifies the collection by name, while the add and remove calls beside it take an
        /// RdsCollection object.
        /// </summary>
        List<RemoteApplication> GetCollectionRemoteApplications(int itemId, string collectionName);

        ResultObject RemoveRemoteApplicationFromCollection(int itemId, RdsCollection collection, RemoteApplication application);

        ResultObject SetRemoteApplicationsToRdsCollection(int itemId, int collectionId, List<RemoteApplication> remoteApps);

        ResultObject DeleteRemoteDesktopService(int itemId);

        int GetOrganizationRdsUsersCount(int itemId);

        int GetOrganizationRdsServersCount(int itemId);

        int GetOrganizationRdsCollectionsCount(int itemId);

        List<string> GetApplicationUsers(int itemId, int collectionId, RemoteApplication remoteApp);

        /// <summary>
        /// Application users are passed and returned as plain strings, not as OrganizationUser
        /// objects.
        /// </summary>
        ResultObject SetApplicationUsers(int itemId, int collectionId, RemoteApplication remoteApp, List<string> users);

        /// <summary>
        /// A session is identified by its unifiedSessionId together with hostServer. The nullable
        /// server and Azure service ids follow the same pattern as the host management calls below.
        /// </summary>
        ResultObject LogOffRdsUser(int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId);

        List<string> GetRdsCollectionSessionHosts(int collectionId);


        #endregion

        // Session hosts management

        #region Session hosts management

        RdsServerInfo GetRdsServerInfo(int? itemId, string fqdnName, int? serverId, int? azureServiceId);

        string GetRdsServerStatus(int? itemId, string fqdnName, int? serverId, int? azureServiceId);

        ResultObject ShutDownRdsServer(int? itemId, string fqdnName, int? serverId, int? azureServiceId);

        ResultObject RestartRdsServer(int? itemId, string fqdnName, int? serverId, int? azureServiceId);


        #endregion

        // Local admins

        #region Local admins

        List<HostedSolution.OrganizationUser> GetRdsCollectionLocalAdmins(int collectionId);

        /// <summary>
        /// Takes only the collection id, with no list of admins.
        /// </summary>
        ResultObject SaveRdsCollectionLocalAdmins(int collectionId);

        #endregion

        // Certificates

        #region Certificates

        ResultObject InstallSessionHostsCertificate(RdsServer rdsServer);

        RdsCertificate GetRdsCertificateByServiceId(int serviceId);

        /// <summary>
        /// All three ids are nullable, unlike GetRdsCertificateByServiceId, which needs a single
        /// service id.
        /// </summary>
        RdsCertificate GetRdsCertificateByItemId(int? itemId, int? serverId, int? azureServiceId);

        ResultObject AddRdsCertificate(RdsCertificate certificate);

        #endregion

        // Letter

        #region Letter

        List<ServiceInfo> GetRdsServices();

        /// <summary>
        /// The account id is nullable. The send variant also takes To and Cc address strings and
        /// returns an int instead of the letter text.
        /// </summary>
        string GetRdsSetupLetter(int itemId, int? accountId);

        int SendRdsSetupLetter(int itemId, int? accountId, string to, string cc);

        #endregion

        // Settings

        #region Settings

        RdsServerSettings GetRdsServerSettings(int serverId, string settingsName);

        int UpdateRdsServerSettings(int serverId, string settingsName, RdsServerSettings settings);

        #endregion

        // RD Sessions

        #region Open RD Sessions

        ResultObject ShadowSession(int itemId, string sessionId, bool control, string fqdName, int? serverId, int? azureServiceId);

        #endregion

        // Collection settings

        #region Collection settings
        ResultObject ImportCollection(int itemId, string collectionName, int? serviceId);

        ResultObject SendMessage(RdsMessageRecipient[] recipients, string text, int itemId, int rdsCollectionId, string userName);

        List<RdsMessage> GetRdsMessagesByCollectionId(int rdsCollectionId);

        /// <summary>
        /// These RDP settings take no collection or item id, unlike the per-collection custom
        /// settings further down.
        /// </summary>
        List<RdpCollectionSetting> GetRdpSettings();

        void UpdateRdpSettings(List<RdpCollectionSetting> rdpSettings);

        List<RdsCollectionCustomSetting> GetRdsCollectionCustomSettings(int collectionId);

        ResultObject UpdateRdsCollectionCustomSettings(int itemId, RdsCollection collection);

        #endregion

        // RDS Users

        #region RDS Users
        List<int> GetRDSCollectionIdsByAccountId(int accountId);

        /// <summary>
        /// Takes only an account id, so it covers every collection the account belongs to, while
        /// AddRDSUserToRDSCollection names one collection.
        /// </summary>
        void RemoveRDSUserFromEveryRDSCollection(int accountId);

        void AddRDSUserToRDSCollection(int accountId, int collectionId);

        #endregion

        // Chocolatey

        #region Chocolatey
        List<ChocoSource> GetChocoSources();

        ChocoSource GetChocoSource(int id);

        int AddChocoSource(ChocoSource chocoSource);

        void UpdateChocoSource(ChocoSource source);

        void RemoveChocoSource(int id);

        ChocoPackage GetChocoPackage(int id);

        List<ChocoPackage> GetChocoPackages(int sourceId);

        /// <summary>
        /// The nullable status adds an optional filter. UpdateChocoPackages sets one status on a
        /// whole array of package ids.
        /// </summary>
        ChocoPackagesPaged GetChocoPackagesPaged(int sourceId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, ChocoPackageStatus? status);

        void UpdateChocoPackages(int[] packageIds, ChocoPackageStatus status);

        #endregion

        /// <summary>
        /// These trailing members sit outside any region.
        /// </summary>
        void UpdateRDSLocalAdmins(int collectionId);

        /// <summary>
        /// Takes the same paging parameters as GetRdsLocalAdminsPaged, but returns a plain list
        /// rather than an OrganizationUsersPaged result.
        /// </summary>
        List<HostedSolution.OrganizationUser> GetRdsCollectionLocalAdminsPages(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        List<ServiceInfo> GetAzureServices();

        List<ServiceInfo> GetAzureServicesByItemId(int itemId);

        HostedSolution.OrganizationUsersPaged GetRdsLocalAdminsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        bool CheckRDSUserExists(int accountId);
        int GetRemoteDesktopServiceID(int packageId, int? serverId, int? azureServiceId);
        int GetMosServiceId(int packageId);

        List<RdsUsersReport> GenerateRdsCollectionLocalAdminsReport(int packageId);

        /// <summary>
        /// Takes a list of report rows, such as the one GenerateRdsCollectionLocalAdminsReport
        /// returns, and returns the Excel data in a MemoryStream. The method name is spelled
        /// GeneratRds.
        /// </summary>
        System.IO.MemoryStream GeneratRdsCollectionLocalAdminsReportExcelData(List<RdsUsersReport> users);
    }
}
