/*
 * Declares the contract for managing Remote Desktop Services: RDS collections and their settings,
 * session host servers, collection users and local admins, remote applications, Chocolatey package
 * sources and installs, certificates, setup letters, user messages and background
 * collection-creation tasks. Members are signatures only, so any rule on call order or shared
 * state belongs to the implementing class. Most lookups are keyed by an organization item id, a
 * collection id or a server id. Many changing calls return ResultObject, while others return void,
 * int or Task, so the way an outcome is reported differs from member to member.
 */
using System.Collections.Generic;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices
{
    public interface IRemoteDesktopServicesController
    {
        int GetRemoteDesktopServiceId(int itemId);
        RdsCollection GetRdsCollection(int collectionId);
        RdsCollectionSettings GetRdsCollectionSettings(int collectionId);
        RdsCollectionProfileDisk GetRdsCollectionProfileDisk(int collectionId);
        /// <summary>
        /// The enable flag is passed separately from the profile disk object.
        /// </summary>
        ResultObject SetRdsCollectionProfileDisk(int itemId, RdsCollectionProfileDisk profileDisk, bool enable);
        List<RdsCollection> GetOrganizationRdsCollections(int itemId);

        int AddRdsCollection(int itemId, RdsCollection collection);
        ResultObject EditRdsCollection(int itemId, RdsCollection collection);
        ResultObject EditRdsCollectionSettings(int itemId, RdsCollection collection);
        /// <summary>
        /// Paged queries in this interface share one shape: a filter column and value, a sort
        /// column, a start row and a maximum row count, returning a paged wrapper type.
        /// </summary>
        RdsCollectionPaged GetRdsCollectionsPaged(int itemId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
        ResultObject RemoveRdsCollection(int itemId, RdsCollection collection);
        /// <summary>
        /// Both this method and the next take the collection name and its id together.
        /// </summary>
        List<StartMenuApp> GetAvailableRemoteApplications(int itemId, string collectionName, int collectionId);
        List<string> GetRemoteInstalledApplications(int itemId, string collectionName, int collectionId);
        RdsServersPaged GetRdsServersPaged(string filterColumn, string filterValue, string sortColumn, int startRow,
            int maximumRows);
        /// <summary>
        /// Both arguments are nullable, so callers may pass null for either one.
        /// </summary>
        List<RdsUserSession> GetRdsUserSessions(int? collectionId, int? itemId);
        RdsServersPaged GetFreeRdsServersPaged(int packageId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows);
        RdsServersPaged GetOrganizationRdsServersPaged(int itemId, int? collectionId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
        RdsServersPaged GetOrganizationFreeRdsServersPaged(int itemId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
        /// <summary>
        /// The parameter name rdsSeverId is part of the signature and is used again in
        /// SetRDServerNewConnectionAllowed.
        /// </summary>
        RdsServer GetRdsServer(int rdsSeverId);
        ResultObject SetRDServerNewConnectionAllowed(int itemId, bool newConnectionAllowed, int rdsSeverId);
        List<RdsServer> GetCollectionRdsServers(int collectionId);
        List<RdsServer> GetOrganizationRdsServers(int itemId);
        /// <summary>
        /// Unlike most members here, the organization item id is nullable, so a server can be
        /// passed without one.
        /// </summary>
        ResultObject AddRdsServer(RdsServer rdsServer, int? itemId);
        ResultObject AddRdsServerToCollection(int itemId, RdsServer rdsServer, RdsCollection rdsCollection);
        ResultObject AddRdsServerToOrganization(int itemId, int serverId);
        ResultObject RemoveRdsServer(int rdsServerId);
        ResultObject DetachRdsServer(int rdsServerId);
        ResultObject DetachRdsCollection(int rdsCollectionId);
        ResultObject RemoveRdsServerFromCollection(int itemId, RdsServer rdsServer, RdsCollection rdsCollection);
        ResultObject RemoveRdsServerFromOrganization(int itemId, int rdsServerId);
        ResultObject UpdateRdsServer(RdsServer rdsServer);
        /// <summary>
        /// operationType is nullable, so callers can pass null instead of a ChocoOperationType; the
        /// collection variant below has the same parameters apart from taking a collection id.
        /// </summary>
        ChocoApplicationsPaged GetRdsServerChocoApplications(int serverId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, ChocoOperationType? operationType);

        ChocoApplicationsPaged GetRdsCollectionChocoApplications(int collectionId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, ChocoOperationType? operationType);

        /// <summary>
        /// Single-server install, uninstall and upgrade take one packageId, while each collection
        /// variant takes an int[] of package ids.
        /// </summary>
        ResultObject InstallChocoPackageOnRdsServer(int serverId, int packageId);
        ResultObject InstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds);
        ResultObject UninstallChocoPackageOnRdsServer(int serverId, int packageId);
        ResultObject UninstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds);
        ResultObject UpgradeChocoPackageOnRdsServer(int serverId, int packageId);
        ResultObject UpgradeChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds);
        List<OrganizationUser> GetRdsCollectionUsers(int collectionId);
        List<RdsCollection> GetRdsCollectionsByAccountId(int accountId);
        OrganizationUsersPaged GetRdsCollectionUsersPaged(int collectionId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
        ResultObject SetUsersToRdsCollection(int itemId, int collectionId);
        ResultObject SetUserToRDSCollections(int itemId, int accountId, List<int> rdsCollectionIds);
        /// <summary>
        /// This and several user and local-admin members below return void, so they report nothing
        /// through a return value.
        /// </summary>
        void RdsCollectionUsersResetParams(int collectionId);
        void RDSCollectionUsersResetLocalAdmins(int collectionId, bool onSave);
        Dictionary<int, string> GetAzureConnectedOrganizationsForDropdown();
        ResultObject AddNewRdsCollectionUsers(int packageId, int collectionId, List<OrganizationUser> users);
        void AddNewRdsLocalAdmins(int collectionId, List<OrganizationUser> users);
        void RDSCollectionUsersMarkForDeletion(int collectionId, List<OrganizationUser> users);
        void RDSLocalAdminsMarkForDeletion(int collectionId, List<OrganizationUser> users);
        ResultObject AddRemoteApplicationToCollection(int itemId, RdsCollection collection, RemoteApplication application);
        List<RemoteApplication> GetCollectionRemoteApplications(int itemId, string collectionName);
        ResultObject RemoveRemoteApplicationFromCollection(int itemId, RdsCollection collection, RemoteApplication application);
        ResultObject SetRemoteApplicationsToRdsCollection(int itemId, int collectionId, List<RemoteApplication> remoteApps);
        ResultObject DeleteRemoteDesktopService(int itemId);
        int GetOrganizationRdsUsersCount(int itemId);
        int GetOrganizationRdsServersCount(int itemId);
        int GetOrganizationRdsCollectionsCount(int itemId);
        List<string> GetApplicationUserGroups(int itemId, int collectionId, RemoteApplication remoteApp);
        ResultObject SetApplicationUserGroups(int itemId, int collectionId, RemoteApplication remoteApp, List<string> userGroups);
        /// <summary>
        /// The host is given by name in hostServer, with optional server and Azure service ids.
        /// </summary>
        ResultObject LogOffRdsUser(int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId);
        List<string> GetRdsCollectionSessionHosts(int collectionId);
        /// <summary>
        /// These four members share one parameter set: an optional item id, an FQDN string, and
        /// optional server and Azure service ids.
        /// </summary>
        RdsServerInfo GetRdsServerInfo(int? itemId, string fqdnName, int? serverId, int? azureServiceId);
        RdsServerStatusInfo GetRdsServerStatus(int? itemId, string fqdnName, int? serverId, int? azureServiceId);
        ResultObject ShutDownRdsServer(int? itemId, string fqdnName, int? serverId, int? azureServiceId);
        ResultObject RestartRdsServer(int? itemId, string fqdnName, int? serverId, int? azureServiceId);
        /// <summary>
        /// global:: roots the name at the top-level namespace; the full name is needed because the
        /// file has no using for System.Threading.Tasks. This read is asynchronous, while
        /// SaveRdsCollectionLocalAdmins below is synchronous.
        /// </summary>
        global::System.Threading.Tasks.Task<List<OrganizationUser>> GetRdsCollectionLocalAdmins(int collectionId);
        ResultObject SaveRdsCollectionLocalAdmins(int collectionId);
        ResultObject InstallSessionHostsCertificate(RdsServer rdsServer);
        RdsCertificate GetRdsCertificateByServiceId(int serviceId);
        RdsCertificate GetRdsCertificateByItemId(int? itemId, int? serverId, int? azureServiceId);
        ResultObject AddRdsCertificate(RdsCertificate certificate);
        /// <summary>
        /// accountId is nullable here and in SendRdsSetupLetter, which also takes to and cc strings
        /// and returns an int.
        /// </summary>
        string GetRdsSetupLetter(int itemId, int? accountId);
        int SendRdsSetupLetter(int itemId, int? accountId, string to, string cc);
        RdsServerSettings GetRdsServerSettings(int serverId, string settingsName);
        int UpdateRdsServerSettings(int serverId, string settingsName, RdsServerSettings settings);
        /// <summary>
        /// Asynchronous, with a nullable serviceId, whereas ImportCollectionAllowed takes a
        /// non-null serviceId and returns bool.
        /// </summary>
        global::System.Threading.Tasks.Task<ResultObject> ImportCollection(int itemId, string collectionName, int? serviceId);
        bool ImportCollectionAllowed(int serviceId);
        /// <summary>
        /// Takes an array of recipients together with the text, item id, collection id and user
        /// name.
        /// </summary>
        ResultObject SendMessage(RdsMessageRecipient[] recipients, string text, int itemId, int rdsCollectionId, string userName);
        List<RdsMessage> GetRdsMessagesByCollectionId(int rdsCollectionId);
        List<RdpCollectionSetting> GetRdpSettings();
        void UpdateRdpSettings(List<RdpCollectionSetting> rdpSettings);
        List<RdsCollectionCustomSetting> GetRdsCollectionCustomSettings(int collectionId);
        ResultObject UpdateRdsCollectionCustomSettings(int itemId, RdsCollection collection);
        /// <summary>
        /// Returns ids only, whereas GetRdsCollectionsByAccountId returns RdsCollection objects for
        /// the same account id.
        /// </summary>
        List<int> GetRDSCollectionIdsByAccountId(int accountId);
        void RemoveRDSUserFromEveryRDSCollection(int accountId);
        void AddRDSUserToRDSCollection(int accountId, int collectionId);
        List<ChocoSource> GetChocoSources();
        ChocoSource GetChocoSource(int id);
        int AddChocoSource(ChocoSource chocoSource);
        void UpdateChocoSource(ChocoSource source);

        void RemoveChocoSource(int id);

        ChocoPackage GetChocoPackage(int id);
        List<ChocoPackage> GetChocoPackages(int sourceId);
        ChocoPackagesPaged GetChocoPackagesPaged(int sourceId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, ChocoPackageStatus? status);

        /// <summary>
        /// A single status value is applied to the whole array of package ids.
        /// </summary>
        void UpdateChocoPackages(int[] packageIds, ChocoPackageStatus status);
        global::System.Threading.Tasks.Task UpdateRDSLocalAdmins(int collectionId);
        List<OrganizationUser> GetRdsCollectionLocalAdminsPages(int collectionId, string filterColumn, 
            string filterValue, string sortColumn, int startRow, int maximumRows);
        
        /// <summary>
        /// ServiceInfo is written with its full namespace because that namespace is not among the
        /// file's usings.
        /// </summary>
        List<TalleRex.EnterpriseServer.Base.Servers.ServiceInfo> GetAzureServices();
        List<TalleRex.EnterpriseServer.Base.Servers.ServiceInfo> GetAzureServicesByItemId(int itemId);
        OrganizationUsersPaged GetRdsLocalAdminsPaged(int collectionId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);

        bool CheckRDSUserExists(int accountId);
        /// <summary>
        /// Separate from GetRemoteDesktopServiceId: C# names are case-sensitive, so both members
        /// coexist, and this one takes a package id plus optional server and Azure service ids.
        /// </summary>
        int GetRemoteDesktopServiceID(int packageId, int? serverId, int? azureServiceId);
        int GetMosServiceId(int packageId);
        /// <summary>
        /// The list of RDSUsersReport returned here is the same type
        /// GeneratRdsCollectionLocalAdminsReportExcelData takes and turns into a MemoryStream.
        /// </summary>
        List<RDSUsersReport> GenerateRdsCollectionLocalAdminsReport(int packageId);
        global::System.IO.MemoryStream GeneratRdsCollectionLocalAdminsReportExcelData(List<RDSUsersReport> users);
        
        /// <summary>
        /// Returns an int; CreateRdsCollectionPrepareForTaskExecute returns an RdsCollection, which
        /// is the parameter type of CreateRdsCollectionTaskExecute.
        /// </summary>
        int SetCreateRdsCollectionTask(int orgItemId, RdsCollection collection);
        
        RdsCollection CreateRdsCollectionPrepareForTaskExecute(int orgItemId, RdsCollection collection);

        void CreateRdsCollectionTaskExecute(RdsCollection collection);

        /// <summary>
        /// Takes only a collection id, unlike the other task members, which take an RdsCollection.
        /// </summary>
        void CleanupRdsCollectionTaskExecute(int rdsCollectionId);

        void SetFullDesktopSettings(int itemId, int collectionId, RdsFullDesktopSettings settings);
        RdsFullDesktopSettings GetFullDesktopSettings(int itemId, int collectionId);
        /// <summary>
        /// Takes an Organization and a RemoteDesktopServicesProxy instance directly, unlike most
        /// members here, which take ids.
        /// </summary>
        void InvokeGpUpdate(Organization org, RemoteDesktopServicesProxy rds);
        int[] GetAllRdsAccountIds(int packageId);
    }
}
