using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.Core.Web;
using System.Web.Http;

namespace TalleRex.EnterpriseServer.WebServices
{
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefix("esEnterpriseStorage")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("")]
    public class esEnterpriseStorageController: ApiController
    {
        private esEnterpriseStorage _service = new esEnterpriseStorage();

        [HttpPost]
        [Route("AddWebDavAccessToken")]
        public int AddWebDavAccessToken([FromBody]WebDavAccessToken accessToken)
        {
            return _service.AddWebDavAccessToken(accessToken);
        }

        [Route("DeleteExpiredWebDavAccessTokens")]
        [HttpDelete]
        public void DeleteExpiredWebDavAccessTokens()
        {
            _service.DeleteExpiredWebDavAccessTokens();
        }

        [HttpGet]
        [Route("GetWebDavAccessTokenById/{id}")]
        public WebDavAccessToken GetWebDavAccessTokenById(int id)
        {
            return _service.GetWebDavAccessTokenById(id);
        }

        [HttpGet]
        [Route("GetWebDavAccessTokenByAccessToken/{accessToken}")]
        public WebDavAccessToken GetWebDavAccessTokenByAccessToken(Guid accessToken)
        {
            return _service.GetWebDavAccessTokenByAccessToken(accessToken);
        }

        [HttpGet]
        [Route("CheckFileServicesInstallation/{serviceId}")]
        public bool CheckFileServicesInstallation(int serviceId)
        {
            return _service.CheckFileServicesInstallation(serviceId);
        }

        [HttpGet]
        [Route("GetEnterpriseFolder/{itemId}/{folderName}")]
        public SystemFile GetEnterpriseFolder(int itemId, string folderName)
        {
            return _service.GetEnterpriseFolder(itemId, folderName);
        }

        [HttpGet]
        [Route("GetEnterpriseFolderWithExtraData/{itemId}/{folderName}/{loadDriveMapInfo}")]
        public SystemFile GetEnterpriseFolderWithExtraData(int itemId, string folderName, bool loadDriveMapInfo)
        {
            return _service.GetEnterpriseFolderWithExtraData(itemId, folderName, loadDriveMapInfo);
        }

        [HttpPost]
        [Route("CreateEnterpriseFolder")]
        public ResultObject CreateEnterpriseFolder(
                                    [FromBody] CreateEnterpriseFolderArgs body)

        {
            return _service.CreateEnterpriseFolder(body.itemId, body.folderName, body.quota,
                body.quotaType, body.addDefaultGroup, body.driveLetter);
        }

        [HttpPost]
        [Route("SetFolderAsPersonal")]
        public ResultObject SetFolderAsPersonal(
                            [FromBody] SetFolderAsPersonalArgs body
                            )
        {
            return _service.SetFolderAsPersonal(body.itemId, body.accountId, body.sourceFolderName, body.personalFolderName);
        }

        [Route("CreatePersonalFolder")]
        [HttpPost]
        public ResultObject CreatePersonalFolder(
                            [FromBody] CreatePersonalFolderArgs body)
        {
            return _service.CreatePersonalFolder(body.itemId, body.accountId, body.folderName, body.quota, body.quotaType);
        }

        [Route("DeletePersonalFolder/{itemId}/{accountId}/{folderName}")]
        [HttpDelete]
        public ResultObject DeletePersonalFolder(int itemId, int accountId, string folderName)
        {
            return _service.DeletePersonalFolder(itemId, accountId, folderName);
        }

        [HttpGet]
        [Route("DetachFolder/{folderId}")]
        public void DetachFolder(int folderId)
        {
            _service.DetachFolder(folderId);
        }

        [HttpGet]
        [Route("GetPersonalFolder/{itemId}/{accountId}/{loadUsage}")]
        public SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage)
        {
            return _service.GetPersonalFolder(itemId, accountId, loadUsage);
        }

        [HttpPost]
        [Route("GetPersonalFoldersPaged")]
        public SystemFilesPaged GetPersonalFoldersPaged(
                                    [FromBody] GetPersonalFoldersPagedArgs body)
        {
            return _service.GetPersonalFoldersPaged(body.itemId, body.filterValue, body.sortColumn,
                body.startRow, body.maximumRows, body.loadUsage);
        }

        [HttpPost]
        [Route("ReassignPersonalFolderPermissions")]
        public ResultObject ReassignPersonalFolderPermissions(
                                [FromBody] ReassignPersonalFolderPermissionsArgs body)
        {
            return _service.ReassignPersonalFolderPermissions(body.itemId, body.driveLetter,
                body.folder, body.accountId, body.newAccountId);
        }

        [HttpDelete]
        [Route("DeleteEnterpriseFolder/{itemId}/{folderName}")]
        public ResultObject DeleteEnterpriseFolder(int itemId, string folderName)
        {
            return _service.DeleteEnterpriseFolder(itemId, folderName);
        }

        [HttpGet]
        [Route("GetEnterpriseFolderPermissions/{itemId}/{folderName}")]
        public ESPermission[] GetEnterpriseFolderPermissions(int itemId, string folderName)
        {
            return _service.GetEnterpriseFolderPermissions(itemId, folderName);
        }

        [HttpDelete]
        [Route("RemoveSharedFoldersAccess/{itemId}/{accountName}")]
        public ResultObject RemoveSharedFoldersAccess(int itemId, 
                        [FromBody] string[] selectedFolders, string accountName)
        {
            return _service.RemoveSharedFoldersAccess(itemId, selectedFolders, accountName);
        }

        [HttpPost]
        [Route("SearchESAccounts")]
        public List<ExchangeAccount> SearchESAccounts(
                            [FromBody] SearchESAccountsArgs body)
        {
            return _service.SearchESAccounts
                (body.itemId,
                body.filterColumn,
                body.filterValue,
                body.sortColumn);
        }

        [Route("SearchESAccountsWithPermissions")]
        [HttpPost]
        public List<ExchangeAccount> SearchESAccountsWithPermissions(
                            [FromBody] SearchESAccountsWithPermissionsArgs body
                        )
        {
            return _service.SearchESAccountsWithPermissions
                (body.itemId,
                body.filterColumn,
                body.filterValue,
                body.sortColumn);
        }

        [Route("GetEnterpriseFoldersPaged")]
        [HttpPost]
        public SystemFilesPaged GetEnterpriseFoldersPaged(
                                    [FromBody] GetEnterpriseFoldersPagedArgs body)
        {
            return _service.GetEnterpriseFoldersPaged(
                body.itemId,
                body.loadUsagesData,
                body.loadMappedDrives,
                body.personalFolderAccountId,
                body.filterValue,
                body.sortColumn,
                body.startRow,
                body.maximumRows);
        }


        [HttpPost]
        [Route("GetUserFolders/{onlyMappedDriveFolders}")]
        public List<SystemFile> GetUserFolders([FromBody] string login, bool onlyMappedDriveFolders)
        {
            return _service.GetUserFolders(login, onlyMappedDriveFolders);
        }

        [Route("RenameEnterpriseFolder/{itemId}/{oldName}/{newName}")]
        [HttpGet]
        public SystemFile RenameEnterpriseFolder(int itemId, string oldName, string newName)
        {
            return _service.RenameEnterpriseFolder(itemId, oldName, newName);
        }

        [HttpGet]
        [Route("CheckUsersDomainExists/{itemId}")]
        public bool CheckUsersDomainExists(int itemId)
        {
            return _service.CheckUsersDomainExists(itemId);
        }

        [Route("GetWebDavPortalUserSettingsByAccountId/{accountId}")]
        [HttpGet]
        public string GetWebDavPortalUserSettingsByAccountId(int accountId)
        {
            return _service.GetWebDavPortalUserSettingsByAccountId(accountId);
        }

        [HttpPatch]
        [Route("UpdateWebDavPortalUserSettings/{accountId}")]
        public void UpdateWebDavPortalUserSettings(int accountId, [FromBody] string settings)
        {
            _service.UpdateWebDavPortalUserSettings(accountId, settings); 
        }


        [Route("SearchFiles")]
        [HttpPost]
        public SystemFile[] SearchFiles([FromBody]SearchFilesArgs body)
        {
            return _service.SearchFiles(body.itemId, body.searchPaths, body.searchText,
                body.userPrincipalName, body.recursive);
        }


        [Route("SetEsFolderShareSettings")]
        [MethodAccess("SpaceExchangeServer",
        "enterprisestorage_folders",
        RoleAccessType.WriteAccess)]
        [HttpPost]
        public void SetEsFolderShareSettings([FromBody] SetEsFolderShareSettingsArgs body)
        {
            _service.SetEsFolderShareSettings(body.itemId, body.folderName,
                body.abeIsEnabled, body.edaIsEnabled);
        }


        [Route("SetEnterpriseFolderGeneralSettings")]
        [MethodAccess("SpaceExchangeServer",
        "enterprisestorage_folders",
        RoleAccessType.WriteAccess)]
        [HttpPost]
        public void SetEnterpriseFolderGeneralSettings(
            [FromBody] SetEnterpriseFolderGeneralSettingsArgs body)
        {
            _service.SetEnterpriseFolderGeneralSettings(body.itemId, body.folder,
                body.directoyBrowsingEnabled, body.quota, body.quotaType, body.driveLetter);
        }

        [MethodAccess("SpaceExchangeServer",
        "enterprisestorage_folders",
        RoleAccessType.WriteAccess)]
        [Route("SetEnterpriseFolderPermissionSettings/{itemId}/{folderName}")]
        [HttpPatch]
        public void SetEnterpriseFolderPermissionSettings(int itemId, string folderName,
            [FromBody] ESPermission[] permissions
            )
        {
            _service.SetEnterpriseFolderPermissionSettings(itemId, folderName, permissions);
        }

        [HttpPost]
        [Route("GetFolderOwaAccounts/{itemId}")]
        public OrganizationUser[] GetFolderOwaAccounts(int itemId, [FromBody] SystemFile folder)
        {
            return _service.GetFolderOwaAccounts(itemId, folder);
        }

        [Route("SetFolderOwaAccounts")]
        [HttpPost]
        public void SetFolderOwaAccounts(
            [FromBody] SetFolderOwaAccountsArgs body)
        {
            _service.SetFolderOwaAccounts(body.itemId, body.folder, body.users);
        }

        [HttpPost]
        [Route("GetUserEnterpriseFolderWithOwaEditPermission/{itemId}")]
        public List<string> GetUserEnterpriseFolderWithOwaEditPermission(int itemId,
            [FromBody] List<int> accountIds)
        {
            return _service.GetUserEnterpriseFolderWithOwaEditPermission(itemId, accountIds);
        }

        [HttpGet]
        [Route("GetStatistics/{itemId}")]
        public OrganizationStatistics GetStatistics(int itemId)
        {
            return _service.GetStatistics(itemId);
        }

        [HttpGet]
        [Route("GetStatisticsByOrganization/{itemId}")]
        public OrganizationStatistics GetStatisticsByOrganization(int itemId)
        {
            return _service.GetStatisticsByOrganization(itemId);
        }

        [Route("CreateMappedDrive")]
        [MethodAccess("SpaceExchangeServer",
        "enterprisestorage_drive_maps",
        RoleAccessType.WriteAccess)]
        [HttpPost]
        public ResultObject CreateMappedDrive(
                                    [FromBody] CreateMappedDriveArgs body)
        {
            return _service.CreateMappedDrive(body.itemId, body.driveLetter, body.labelAs, body.folderName);
        }

        [Route("DeleteMappedDrive/{itemId}/{folderName}")]
        [MethodAccess("SpaceExchangeServer",
        "enterprisestorage_drive_maps",
        RoleAccessType.DeleteAccess)]
        [HttpDelete]
        public ResultObject DeleteMappedDrive(int itemId, string folderName)
        {
            return _service.DeleteMappedDrive(itemId, folderName);
        }

        [Route("GetDriveMapsPaged")]
        [HttpPost]
        public MappedDrivesPaged GetDriveMapsPaged(
                                    [FromBody] GetDriveMapsPagedArgs body)
        {
            return _service.GetDriveMapsPaged
                (body.itemId, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }


        [Route("GetEnterpriseAbandonedDriveMapsPaged")]
        [HttpPost]
        public MappedDrivesPaged GetEnterpriseAbandonedDriveMapsPaged(
                                    [FromBody] GetEnterpriseAbandonedDriveMapsPagedArgs body)
        {
            return _service.GetEnterpriseAbandonedDriveMapsPaged
                (body.itemId, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }


        [Route("DeleteEnterpriseAbandonedDriveMaps/{itemId}")]
        [HttpDelete]
        public ResultObject DeleteEnterpriseAbandonedDriveMaps(int itemId, 
            [FromBody] string[] foldersPath)
        {
            return _service.DeleteEnterpriseAbandonedDriveMaps(itemId, foldersPath);
        }

        [Route("GetUsedDriveLetters/{itemId}")]
        [HttpGet]
        public string[] GetUsedDriveLetters(int itemId)
        {
            return _service.GetUsedDriveLetters(itemId);
        }

        [Route("GetNotMappedEnterpriseFolders/{itemId}")]
        [HttpGet]
        public SystemFile[] GetNotMappedEnterpriseFolders(int itemId)
        {
            return _service.GetNotMappedEnterpriseFolders(itemId);
        }

        [Route("GetResourcesData")]
        [HttpPost]
        public CloudFoldersResourcesDataChart GetResourcesData(
                                [FromBody] GetResourcesDataArgs body)
        {
            return _service.GetResourcesData
                (body.itemId, body.resourceCategory, body.resourceGroup, body.isSystemLevelMode);
        }

        [Route("GetMigrationFolders")]
        [HttpPost]
        public List<SpaceMigrationFolder> GetMigrationFolders(
                                    [FromBody] GetMigrationFoldersArgs body)
        {
            return _service.GetMigrationFolders(body.orgId, body.destinationCloudServiceId,
                body.destinationSpaceId, body.filter, body.sort);
        }

        [Route("GetMigrationWebsites/{userId}/{destinationSpaceId}/{destServiceId}")]
        [HttpGet]
        public List<SpaceMigrationWebsite> GetMigrationWebsites(int userId, int destinationSpaceId, int destServiceId)
        {
            return _service.GetMigrationWebsites(userId, destinationSpaceId, destServiceId);
        }
        
        [Route("GetUserWebServices/{userId}")]
        [HttpGet]
        public List<PackageServiceInfo> GetUserWebServices(int userId)
        {
            return _service.GetUserWebServices(userId);
        }

        [Route("MigrationStep1FileStructure/{destinationCloudServiceId}/{destinationSpaceId}")]
        [HttpPost]
        public void MigrationStep1FileStructure([FromBody]int[] folderIds,
                                                int destinationCloudServiceId,
                                                int destinationSpaceId)
        {
            _service.MigrationStep1FileStructure(folderIds, destinationCloudServiceId, destinationSpaceId);
        }

        [Route("MigrationStep2ShareAndWebapp/{destinationCloudServiceId}/{destinationSpaceId}")]
        [HttpPost]
        public void MigrationStep2ShareAndWebapp([FromBody]int[] folderIds,
                                                 int destinationCloudServiceId,
                                                 int destinationSpaceId)
        {
            _service.MigrationStep2ShareAndWebapp(folderIds, destinationCloudServiceId, destinationSpaceId);
        }
        
        [Route("MigrationWebSiteCreateStructure/{destinationSpaceId}/{destinationPackageId}")]
        [HttpPost]
        public void MigrationWebSiteCreateStructure([FromBody]int[] siteIds, 
                                                    int destinationSpaceId, 
                                                    int destinationPackageId)
        {
            _service.MigrationWebSiteCreateStructure(siteIds, destinationSpaceId, destinationPackageId);
        }

        [HttpPost]
        [Route("MigrationWebSiteSwitchUp/{destinationSpaceId}/{destinationPackageId}")]
        public void MigrationWebSiteSwitchUp([FromBody]int[] siteIds, 
                                             int destinationSpaceId, 
                                             int destinationPackageId)
        {
            _service.MigrationWebSiteSwitchUp(siteIds, destinationSpaceId, destinationPackageId);
        }

        [Route("MoveWebsiteOnNewService/{destinationPackageId}/{destinationServiceId}")]
        [HttpPost]
        public void MoveWebsiteOnNewService([FromBody]int[] siteIds,
                                            int destinationPackageId,
                                            int destinationServiceId)
        {
            _service.MoveWebsiteOnNewService(siteIds, destinationPackageId, destinationServiceId);
        }

        [Route("MigrationWebSiteCopyData/{destinationSpaceId}/{destinationPackageId}")]
        [HttpPost]
        public void MigrationWebSiteCopyData([FromBody]int[] siteIds,
                                             int destinationSpaceId,
                                             int destinationPackageId)
        {
            _service.MigrationWebSiteCopyData(siteIds, destinationSpaceId, destinationPackageId);
        }

        [Route("MigrationWebSiteCopyLogs/{destinationSpaceId}/{destinationPackageId}")]
        [HttpPost]
        public void MigrationWebSiteCopyLogs([FromBody]int[] siteIds,
                                             int destinationSpaceId,
                                             int destinationPackageId)
        {
            _service.MigrationWebSiteCopyLogs(siteIds, destinationSpaceId, destinationPackageId);
        }
        
        [Route("MigrationWebSiteCopyContent/{destinationSpaceId}/{destinationPackageId}")]
        [HttpPost]
        public void MigrationWebSiteCopyContent([FromBody]int[] siteIds,
                                                int destinationSpaceId,
                                                int destinationPackageId)
        {
            _service.MigrationWebSiteCopyContent(siteIds, destinationSpaceId, destinationPackageId);
        }

        [FromBody]
        public class CreateEnterpriseFolderArgs
        {
            public int itemId;
            public String folderName { get; set; }
            public int quota;
            public QuotaType quotaType { get; set; }
            public bool addDefaultGroup;
            public String driveLetter { get; set; }
        }

        [FromBody]
        public class SetFolderAsPersonalArgs
        {
            public int itemId;
            public int accountId;
            public String sourceFolderName { get; set; }
            public String personalFolderName { get; set; }
        }

        [FromBody]
        public class CreatePersonalFolderArgs
        {
            public int itemId;
            public int accountId;
            public String folderName { get; set; }
            public int quota;
            public QuotaType quotaType { get; set; }
        }

        [FromBody]
        public class GetPersonalFoldersPagedArgs
        {
            public int itemId;
            public String filterValue { get; set; }
            public String sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool loadUsage;
        }

        [FromBody]
        public class ReassignPersonalFolderPermissionsArgs
        {
            public int itemId;
            public String driveLetter { get; set; }
            public SystemFile folder;
            public int accountId;
            public String newAccountId { get; set; }
        }

        [FromBody]
        public class SearchESAccountsArgs
        {
            public int itemId;
            public String filterColumn { get; set; }
            public String filterValue { get; set; }
            public String sortColumn { get; set; }
        }

        [FromBody]
        public class SearchESAccountsWithPermissionsArgs
        {
            public int itemId;
            public String filterColumn { get; set; }
            public String filterValue { get; set; }
            public String sortColumn { get; set; }
        }

        [FromBody]
        public class GetEnterpriseFoldersPagedArgs
        {
            public int itemId;
            public String filterValue { get; set; }
            public String sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            public bool loadUsagesData;
            public bool loadMappedDrives;
            public int personalFolderAccountId;
        }

        [FromBody]
        public class SearchFilesArgs
        {
            public int itemId;
            public String[] searchPaths { get; set; }
            public String searchText { get; set; }
            public String userPrincipalName { get; set; }
            public bool recursive;
        }

        [FromBody]
        public class SetEsFolderShareSettingsArgs
        {
            public int itemId;
            public String folderName { get; set; }
            public bool abeIsEnabled;
            public bool edaIsEnabled;
        }

        [FromBody]
        public class SetEnterpriseFolderGeneralSettingsArgs
        {
            public int itemId;
            public SystemFile folder;
            public bool directoyBrowsingEnabled;
            public int quota;
            public QuotaType quotaType { get; set; }
            public String driveLetter { get; set; }
        }

        [FromBody]
        public class SetFolderOwaAccountsArgs
        {
            public int itemId;
            public SystemFile folder;
            public OrganizationUser[] users { get; set; }
        }

        [FromBody]
        public class CreateMappedDriveArgs
        {
            public int itemId;
            public String driveLetter { get; set; }
            public String labelAs { get; set; }
            public String folderName { get; set; }
        }

        [FromBody]
        public class GetDriveMapsPagedArgs
        {
            public int itemId;
            public String filterValue { get; set; }
            public String sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class GetEnterpriseAbandonedDriveMapsPagedArgs
        {
            public int itemId;
            public String filterValue { get; set; }
            public String sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [FromBody]
        public class GetResourcesDataArgs
        {
            public int itemId;
            public String resourceCategory { get; set; }
            public String resourceGroup { get; set; }
            public bool isSystemLevelMode;
        }

        [FromBody]
        public class GetMigrationFoldersArgs
        {
            public int orgId;
            public int destinationCloudServiceId;
            public int destinationSpaceId;
            public String filter { get; set; }
            public String sort { get; set; }
        }
    }
}
