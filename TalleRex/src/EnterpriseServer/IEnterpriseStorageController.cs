/*
 * Declares the contract for enterprise storage operations, grouped by signature: shared and
 * personal folders, folder permissions and OWA accounts, WebDAV access tokens, mapped drives,
 * usage statistics and reports, and migration of folders and websites to another space or service.
 * Most members take an int itemId as their first argument, and DeleteEnterpriseStorage takes it
 * second after packageId. Failures are reported through a ResultObject return on some members,
 * while others return void or plain values.
 */
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.OS;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Providers.Base.StorageSpaces;
using TalleRex.Core.Common.Providers.Base.Web;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer.Base.ExchangeServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.ResourcesChart;
using TalleRex.CoreEnterpriseServer.Base.Servers;
using TalleRex.CoreEsToServerProxy.Proxy;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Every member is an abstract signature, so each implementation must supply all of them,
    /// including the default argument values declared here.
    /// </summary>
    public interface IEnterpriseStorageController
    {
        /// <summary>
        /// Because of the defaults, a call with only itemId and folderName asks for usages but not
        /// for mapped drive info.
        /// </summary>
        SystemFile GetFolder(int itemId, string folderName, bool loadMappedDriveInfo = false, bool loadUsages = true);
        ResultObject SetFolderAsPersonal(int itemId, int accountId, string sourceFolderName, string personalFolderName);
        ResultObject DeletePersonalFolder(int itemId, int accountId, string folderName);
        void DetachFolder(int folderId);
        SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage);
        /// <summary>
        /// Paging is expressed as startRow plus maximumRows, and the result comes back as
        /// SystemFilesPaged.
        /// </summary>
        SystemFilesPaged GetPersonalFoldersPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsages);
        SystemFile[] GetPersonalFolders(int itemId, bool loadUsagesData = false);
        /// <summary>
        /// The current account is passed as an int accountId, while the new one is passed as a
        /// string newAccountId.
        /// </summary>
        ResultObject ReassignPersonalFolderPermissions(int itemId, string driveLetter, SystemFile folder, int accountId, string newAccountId);
        List<ExchangeAccount> SearchESAccounts(int itemId, string filterColumn, string filterValue, string sortColumn);
        /// <summary>
        /// Unlike GetEnterpriseFolders, this paged variant takes no defaults and also takes a
        /// personalFolderAccountId alongside the filter, sort and paging arguments.
        /// </summary>
        SystemFilesPaged GetEnterpriseFoldersPaged(int itemId, bool loadUsagesData, bool loadMappedDrives, int personalFolderAccountId, string filterValue, string sortColumn, int startRow, int maximumRows);
        /// <summary>
        /// Keyed by a login string instead of an itemId, and tryEnableUserInCaseOfError defaults to
        /// false.
        /// </summary>
        List<SystemFile> GetUserFolders(string login, bool onlyMappedDriveFolders, bool tryEnableUserInCaseOfError = false);
        /// <summary>
        /// Returns a long, which matches the long argument that ConvertBytesToMB accepts.
        /// </summary>
        long CalculateEnterpriseStorageDiskSpace(int itemId);
        SystemFile[] GetEnterpriseFolders(int itemId, bool loadUsagesData = false, bool loadMappedDrives = false);
        ResultObject SetFolderPermission(int itemId, string folder, ESPermission[] permission);
        ESPermission[] GetFolderPermission(int itemId, string folder);
        bool CheckFileServicesInstallation(int serviceId);
        SystemFile RenameFolder(int itemId, string oldFolder, string newFolder);
        bool CheckUsersDomainExists(int itemId);
        /// <summary>
        /// The quota is an int whose meaning is paired with the QuotaType argument, and the
        /// parameter name directoyBrowsingEnabled is part of the signature as spelled.
        /// </summary>
        void SetESGeneralSettings(int itemId, SystemFile folder, bool directoyBrowsingEnabled, int quota, QuotaType quotaType, string driveLetter);
        /// <summary>
        /// Adding a token returns an int, the same type GetWebDavAccessTokenById takes, while
        /// GetWebDavAccessTokenByAccessToken looks a token up by its Guid value.
        /// </summary>
        int AddWebDavAccessToken(WebDavAccessToken accessToken);
        void DeleteExpiredWebDavAccessTokens();
        WebDavAccessToken GetWebDavAccessTokenById(int id);
        WebDavAccessToken GetWebDavAccessTokenByAccessToken(Guid accessToken);
        SystemFile[] SearchFiles(int itemId, string[] searchPaths, string searchText, string userPrincipalName, bool recursive);
        /// <summary>
        /// This method and the Background variant below have identical parameters and both return
        /// void, so callers get no result value from either.
        /// </summary>
        void SetESFolderPermissionSettings(int itemId, string folderName, ESPermission[] permissions);
        void SetESFolderPermissionSettingsBackground(int itemId, string folderName, ESPermission[] permissions);
        StorageSpaceFolderShare SetCloudFolderShare(string orgId, string folderName, string path, int storageSpaceId, ESPermission[] permissions, StringDictionary providerSettings);
        SharePermission ConvertToSharePermission(ESPermission esPermission);
        ResultObject DeleteEnterpriseStorage(int packageId, int itemId); 
        /// <summary>
        /// driveLetter is optional here, while CreateFolder requires it, and CreateFolder
        /// additionally takes addDefaultGroup.
        /// </summary>
        ResultObject CreatePersonalFolder(int itemId, int accountId, string folderName, int quota, QuotaType quotaType, string driveLetter = "");
        ResultObject CreateFolder(int itemId, string folderName, int quota, QuotaType quotaType, bool addDefaultGroup, string driveLetter);
        ResultObject DeleteFolder(int itemId, string folderName);
        List<ExchangeAccount> SearchESAccountsWithPermissions(int itemId, string filterColumn, string filterValue, string sortColumn);
        void SetEsFolderShareSettings(int itemId, string folderName, bool abeIsEnabled, bool edaIsEnabled);
        int AddWebDavDirectory(StorageSpaceFolder folder, string domain, string orgId, string folderName, string contentpath);
        ResultObject RemoveSharedFoldersAccess(int itemId, string[] selectedFolders, string accountName);
        ESPermission[] GetAllWebDavRules(int itemId, string folder);
        /// <summary>
        /// deleteMappedDrive defaults to true, so callers that omit it request mapped drive
        /// deletion as well.
        /// </summary>
        void DeleteCloudFolderPermissions(int itemId, string accountName, bool isGroup, bool deleteMappedDrive = true);
        OrganizationUser[] GetFolderOwaAccounts(int itemId, string folderName);
        void SetFolderOwaAccounts(int itemId, string folderName, OrganizationUser[] users);
        /// <summary>
        /// Takes several account ids in one call and returns folder names as a list of strings.
        /// </summary>
        List<string> GetUserEnterpriseFolderWithOwaEditPermission(int itemId, List<int> accountIds);
        string GetWebDavPortalUserSettingsByAccountId(int accountId);
        void UpdateUserSettings(int accountId, string settings);
        /// <summary>
        /// Both statistics methods share the same signature, taking an itemId and returning
        /// OrganizationStatistics.
        /// </summary>
        OrganizationStatistics GetStatistics(int itemId);
        OrganizationStatistics GetStatisticsByOrganization(int itemId);
        ResultObject CreateMappedDrive(int itemId, string driveLetter, string labelAs, string folderName);
        ResultObject DeleteMappedDrive(int itemId, string folderName);
        MappedDrivesPaged GetDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows);
        MappedDrivesPaged GetEnterpriseAbandonedDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows);
        ResultObject DeleteAbandonedDrives(int itemId, string[] foldersPath);
        string[] GetUsedDriveLetters(int itemId);
        SystemFile[] GetNotMappedEnterpriseFolders(int itemId);
        /// <summary>
        /// Both conversions return int, so ConvertBytesToMB narrows a long byte count to an int
        /// megabyte value.
        /// </summary>
        int ConvertMegaBytesToGB(int megabytes);
        int ConvertBytesToMB(long bytes);
        CloudFoldersResourcesDataChart GetResourcesData(int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode);
        List<CloudFoldersReport> GetCloudFoldersReport(int userId, int organizationId, bool includeSharedFolders, bool includePersonalFolders);
        /// <summary>
        /// Takes the same List&lt;CloudFoldersReport&gt; type that GetCloudFoldersReport returns
        /// and hands the generated data back as a MemoryStream.
        /// </summary>
        MemoryStream GenerateCloudFoldersReportExcelData(List<CloudFoldersReport> deviceReports);
        TalleRex.CoreEnterpriseServer.Code.EnterpriseStorage.CloudServicePool GetCloudServicePool(string domain);
        /// <summary>
        /// The return type is written fully qualified with the proxy namespace.
        /// </summary>
        TalleRex.CoreEsToServerProxy.Proxy.EnterpriseStorage GetCloudFolderService(int serviceId);
        List<SpaceMigrationFolder> GetMigrationFolders(int orgId, int destinationCloudServiceId, int destinationSpaceId, string filter, string sort);
        List<SpaceMigrationWebsite> GetMigrationWebsites(int userId, int destinationSpaceId, int destServiceId);
        List<PackageServiceInfo> GetUserWebServices(int userId);
        /// <summary>
        /// Folder migration is split into two methods numbered Step1 and Step2 in their names; both
        /// take the same folder ids and destination service and space.
        /// </summary>
        void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId);
        void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId);
        /// <summary>
        /// The Action callback receives a WebServer and two WebSite values for each processed site.
        /// </summary>
        void ChangeSitePathsAction(int[] siteIds, int destinationSpaceId, int destinationPackageId, Action<WebServer, WebSite, WebSite> act);
        void MigrationWebSiteCreateStructure(int[] siteIds, int destinationSpaceId, int destinationPackageId);
        void MigrationWebSiteSwitchUp(int[] siteIds, int destinationSpaceId, int destinationPackageId);
        /// <summary>
        /// Unlike the other website migration methods, this one targets a destination service id
        /// rather than a destination space id.
        /// </summary>
        void MoveWebsiteOnNewService(int[] siteIds, int destinationPackageId, int destinationServiceId);
        /// <summary>
        /// The copy methods share one signature with the structure and switch methods, taking site
        /// ids, a destination space and a destination package.
        /// </summary>
        void MigrationWebSiteCopyData(int[] siteIds, int destinationSpaceId, int destinationPackageId);
        void MigrationWebSiteCopyLogs(int[] siteIds, int destinationSpaceId, int destinationPackageId);
        void MigrationWebSiteCopyContent(int[] siteIds, int destinationSpaceId, int destinationPackageId);
    }
}
