/*
 * Declares the contract for an organization's cloud folders, mostly keyed by an itemId. It covers
 * reading and paging enterprise, personal and archive folders, folder and share permissions,
 * WebDAV access tokens and rules, mapped drives, usage statistics, reports, and moving folders and
 * websites to other storage spaces and services. Many reads take bool flags that choose which
 * extra data is loaded, such as usages, mapped drives, WebDAV rules or size in bytes. The paged
 * reads share one pattern: a filter value, a sort column, a start row and a maximum row count.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using PackageServiceInfo = TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders
{
	/// <summary>
	/// Manages the cloud folders
	/// </summary>
	public interface ICynedexCloudFoldersController
	{
		#region General

		/// <summary>
		/// A call with only itemId and folderName binds to this overload, which loads usages but
		/// not mapped-drive info, because of its defaults.
		/// </summary>
		SystemFile GetFolder(int itemId, string folderName, bool loadMappedDriveInfo = false, bool loadUsages = true);

		/// <summary>
		/// This overload has no defaults, so loading rules or the size in bytes means passing all
		/// six arguments.
		/// </summary>
		SystemFile GetFolder(int itemId, string folderName, bool loadMappedDriveInfo, bool loadUsages, bool loadRules, bool loadSizeInBytes);

		#endregion General

		#region Personal folder

		ResultObject SetFolderAsPersonal(int itemId, int accountId, string sourceFolderName, string personalFolderName);

		ResultObject DeletePersonalFolder(int itemId, int accountId, string folderName);

		/// <summary>
		/// Detaches the folder.
		/// </summary>
		/// <param name="folderId">The folder identifier.</param>
		void DetachFolder(int folderId);

		/// <summary>
		/// loadUsage has no default here, unlike the usage flags on the other folder reads, so
		/// every caller must choose it.
		/// </summary>
		SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage);

		/// <summary>
		/// startRow and maximumRows select the page, and filterValue and sortColumn shape it before
		/// paging.
		/// </summary>
		SystemFilesPaged GetPersonalFoldersPaged(int itemId, string filterValue, string sortColumn, int startRow,
			int maximumRows, bool loadUsages);

		SystemFile[] GetPersonalFolders(int itemId, bool loadUsagesData = false);

		/// <summary>
		/// The current account is passed as an int accountId, while newAccountId is a string.
		/// </summary>
		ResultObject ReassignPersonalFolderPermissions(int itemId, string driveLetter, SystemFile folder, int accountId, string newAccountId);

		List<ExchangeAccount> SearchESAccounts(int itemId, string filterColumn, string filterValue, string sortColumn);

		#endregion Personal folder

		#region Enterprise Folder

		/// <summary>
		/// By default throwOnError is false and WebDAV rules are not loaded.
		/// personalFolderAccountId is a required int with no default.
		/// </summary>
		SystemFilesPaged GetEnterpriseFoldersPaged(int itemId, bool loadUsagesData, bool loadMappedDrives, int personalFolderAccountId,
			string filterValue, string sortColumn, int startRow, int maximumRows, bool throwOnError = false, bool getWebDavRules = false);

		/// <summary>
		/// Returns a plain List instead of a paged result. getWebDavRules is its only optional
		/// flag.
		/// </summary>
		List<SystemFile> GetEnterpriseSharedFoldersFast(int itemId, bool getWebDavRules = false);

		/// <summary>
		/// GetUserFoldersWithErrors takes the same login and onlyMappedDriveFolders, adds
		/// mappedDrivesUrls and throwOnError, and returns a UserFoldersOutcome instead of a bare
		/// list.
		/// </summary>
		List<SystemFile> GetUserFolders(string login, bool onlyMappedDriveFolders, bool tryEnableUserInCaseOfError = false);
		bool HasAnyFolderAssigned(string login);
		UserFoldersOutcome GetUserFoldersWithErrors(string login, bool onlyMappedDriveFolders, string[] mappedDrivesUrls, bool tryEnableUserInCaseOfError = false, bool throwOnError = false);
		/// <summary>
		/// Returns a long, so totals beyond the int range still fit.
		/// </summary>
		long CalculateEnterpriseStorageDiskSpace(int itemId);

		SystemFile[] GetEnterpriseFolders(int itemId, bool loadUsagesData = false, bool loadMappedDrives = false);

		SystemFile[] GetArchiveFolders(int itemId);

		ResultObject SetFolderPermission(int itemId, string folder, ESPermission[] permission);

		void sendErrorNotification(string folder, string errorMessage);

		/// <summary>
		/// GetFolderPermissionsWithMembers has the identical signature and return type. Only the
		/// method name selects which one runs.
		/// </summary>
		EsPermissionsWithHash GetFolderPermissions(int itemId, string folder, bool logAsWarning = false);

		EsPermissionsWithHash GetFolderPermissionsWithMembers(int itemId, string folder, bool logAsWarning = false);

		bool CheckFileServicesInstallation(int serviceId);

		SystemFile RenameFolder(int itemId, string oldFolder, string newFolder);

		bool CheckUsersDomainExists(int itemId);

		/// <summary>
		/// quota is an int here, while the storage-space methods take quotas as long byte counts.
		/// </summary>
		void SetESGeneralSettings(int itemId, SystemFile folder, bool directoyBrowsingEnabled, int quota,
			QuotaType quotaType, string driveLetter);

		/// <summary>
		/// A token can be found later either by the int id that AddWebDavAccessToken returns or by
		/// its Guid value.
		/// </summary>
		int AddWebDavAccessToken(WebDavAccessToken accessToken);
		void DeleteExpiredWebDavAccessTokens();
		WebDavAccessToken GetWebDavAccessTokenById(int id);
		WebDavAccessToken GetWebDavAccessTokenByAccessToken(Guid accessToken);

		/// <summary>
		/// searchPaths is an array, so several roots are covered by one call for the given
		/// userPrincipalName.
		/// </summary>
		SystemFile[] SearchFiles(int itemId, string[] searchPaths, string searchText,
			string userPrincipalName, bool recursive);

		SystemFile[] GetFolderChildItems(string login, string path);

		/// <summary>
		/// Returns void and takes an optional userRolesRecheckAccountId that defaults to null.
		/// SetESFolderPermissionSettings takes the same folder and permissions but returns a
		/// ResultObject.
		/// </summary>
		void SetESFolderPermissionSettingsBackground(int itemId, string folderName,
			EsPermissionsWithHash permissions, int? userRolesRecheckAccountId = null);

		Task RefreshUserRolesStatusAsync(int itemId, int accountId);

		ResultObject SetESFolderPermissionSettings(int itemId, string folderName,
			EsPermissionsWithHash permissions);

		/// <summary>
		/// The organization is identified by a string orgId here, not by the int itemId used
		/// elsewhere, and raw providerSettings are passed through.
		/// </summary>
		StorageSpaceFolderShare SetCloudFolderShare(string orgId, string folderName,
			string path, int storageSpaceId, ESPermission[] permissions, StringDictionary providerSettings);

		/// <summary>
		/// Maps one ESPermission to the SharePermission type that
		/// ICynedexStorageSpacesController.CreateStorageSpaceFolder and UpdatePermission accept.
		/// </summary>
		SharePermission ConvertToSharePermission(ESPermission esPermission);

		/// <summary>
		/// Takes both packageId and itemId.
		/// </summary>
		ResultObject DeleteEnterpriseStorage(int packageId, int itemId);

		/// <summary>
		/// driveLetter defaults to an empty string. CreateFolder requires driveLetter and also
		/// takes addDefaultGroup.
		/// </summary>
		ResultObject CreatePersonalFolder(int itemId, int accountId, string folderName, int quota, QuotaType quotaType, string driveLetter = "");

		ResultObject CreateFolder(int itemId, string folderName, int quota, QuotaType quotaType, bool addDefaultGroup, string driveLetter);
		ResultObject DeleteFolder(int itemId, string folderName);

		List<ExchangeAccount> SearchESAccountsWithPermissions(int itemId, string filterColumn, string filterValue, string sortColumn);
		void SetEsFolderShareSettings(int itemId, string folderName, bool abeIsEnabled, bool edaIsEnabled);

		/// <summary>
		/// Returns an int and takes the StorageSpaceFolder together with the domain, orgId,
		/// folderName and content path.
		/// </summary>
		int AddWebDavDirectory(StorageSpaceFolder folder, string domain, string orgId, string folderName, string contentpath);

		ResultObject RemoveSharedFoldersAccess(int itemId, string[] selectedFolders, string accountName);

		ESPermission[] GetAllWebDavRules(int itemId, string folder);
		/// <summary>
		/// isGroup must be given, and deleteMappedDrive defaults to true.
		/// </summary>
		void DeleteCloudFolderPermissions(int itemId, string accountName, bool isGroup, bool deleteMappedDrive = true);

		/// <summary>
		/// SetFolderOwaAccounts takes the same itemId and folderName with an OrganizationUser array
		/// of the same type as this returns.
		/// </summary>
		OrganizationUser[] GetFolderOwaAccounts(int itemId, string folderName);

		void SetFolderOwaAccounts(int itemId, string folderName, OrganizationUser[] users);

		List<string> GetUserEnterpriseFolderWithOwaEditPermission(int itemId, List<int> accountIds);

		/// <summary>
		/// UpdateUserSettings writes a settings string for the same int accountId.
		/// </summary>
		string GetWebDavPortalUserSettingsByAccountId(int accountId);

		void UpdateUserSettings(int accountId, string settings);

		/// <summary>
		/// GetStatisticsByOrganization has the same signature. GetStatisticsByPackage takes a
		/// packageId instead of an itemId.
		/// </summary>
		OrganizationStatistics GetStatistics(int itemId);

		OrganizationStatistics GetStatisticsByOrganization(int itemId);

		#endregion Enterprise Folder

		#region Drive Maps

		/// <summary>
		/// A drive is created from the letter, label and folder, but DeleteMappedDrive identifies
		/// it by folderName alone.
		/// </summary>
		ResultObject CreateMappedDrive(int itemId, string driveLetter, string labelAs, string folderName);

		ResultObject DeleteMappedDrive(int itemId, string folderName);

		MappedDrivesPaged GetDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow,
			int maximumRows);

		/// <summary>
		/// Uses the same filter, sort and paging arguments as GetDriveMapsPaged.
		/// </summary>
		MappedDrivesPaged GetEnterpriseAbandonedDriveMapsPaged(int itemId, string filterValue, string sortColumn,
			int startRow, int maximumRows);

		/// <summary>
		/// Takes folder paths as strings, not mapped-drive objects.
		/// </summary>
		ResultObject DeleteAbandonedDrives(int itemId, string[] foldersPath);

		string[] GetUsedDriveLetters(int itemId);
		SystemFile[] GetNotMappedEnterpriseFolders(int itemId);

		#endregion Drive Maps

		#region Resources
		/// <summary>
		/// ConvertMegaBytesToGB takes and returns an int. ConvertBytesToMB takes a long byte count
		/// but returns an int.
		/// </summary>
		int ConvertMegaBytesToGB(int megabytes);

		int ConvertBytesToMB(long bytes);

		/// <summary>
		/// isSystemLevelMode must be given explicitly, and the categories are passed as strings.
		/// </summary>
		CloudFoldersResourcesDataChart GetResourcesData(int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode);

		#endregion Resources

		#region Report

		/// <summary>
		/// Gets Statistic data for Reports
		/// </summary>
		List<EnterpriseServer.Base.ExchangeServer.CloudFoldersReport> GetCloudFoldersReport(int userId, int organizationId, bool includeSharedFolders, bool includePersonalFolders);

		/// <summary>
		/// Method to generate a report as an xlsx file
		/// </summary>
		MemoryStream GenerateCloudFoldersReportExcelData(List<EnterpriseServer.Base.ExchangeServer.CloudFoldersReport> deviceReports);

		#endregion Report

		CloudServicePool GetCloudServicePool(string domain);

		[SuppressMessage("ReSharper", "UnusedMethodReturnValue.Global")]
		CloudServicePool GetCloudServicePool(string domain, bool catchExceptions);

		/// <summary>
		/// Returns a proxy chosen by serviceId, as
		/// ICynedexStorageSpacesController.GetStorageSpaceService does for storage spaces.
		/// </summary>
		CynedexCloudFoldersProxy GetCloudFolderService(int serviceId);

		#region Site Migrate
		/// <summary>
		/// orgId is an int here, unlike the string orgId of SetCloudFolderShare.
		/// </summary>
		List<SpaceMigrationFolder> GetMigrationFolders(int orgId, int destinationCloudServiceId,
			int destinationSpaceId, string filter, string sort);
		List<SpaceMigrationWebsite> GetMigrationWebsites(int packageId, int destinationSpaceId,
			int destServiceId);
		List<PackageServiceInfo> GetWebServices();
		/// <summary>
		/// MigrationStep2ShareAndWebapp takes the same folder ids and destination service and space
		/// ids.
		/// </summary>
		void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId,
			int destinationSpaceId);
		void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId,
			int destinationSpaceId);
		/// <summary>
		/// MigrationWebSiteSwitchDNS takes only the site ids, with no destination arguments.
		/// </summary>
		void MigrateWebsites(int[] siteIds, int destinationSpaceId, int destinationPackageId, int destinationServiceId);
		void MigrationWebSiteSwitchDNS(int[] siteIds);
		/// <summary>
		/// This method is simplified implementation in a sense that it catches exception so risky target code can be called
		/// AND Organization.UseSpaceWebDavRoleMode='true'.
		/// </summary>
		void SwitchRootWebDavFolderToSpace(int organizationId, int destinationSpaceId, int destinationServiceId);
		/// <summary>
		/// Returns void. FixFolderPermissions takes the same arguments and returns a ResultObject,
		/// and FixFoldersPermissions takes only the itemId.
		/// </summary>
		void FixFolderPermissionsBackground(int itemId, string folderName);
		ResultObject FixFolderPermissions(int itemId, string folderName);
		ResultObject FixFoldersPermissions(int itemId);
		void MakeFolderShared(int folderId);
		/// <summary>
		/// The personal variant identifies the folder by accountId, and GetFolderStats does so by
		/// folderName.
		/// </summary>
		FolderStats GetPersonalFolderStats(int itemId, int accountId);
		FolderStats GetFolderStats(int itemId, string folderName);
		/// <summary>
		/// likeWarning defaults to false.
		/// </summary>
		int GetFolderFilesCount(int itemId, string folderName, bool likeWarning = false);

		bool IsPersonalFolderMissingInFileSystem(int accountId);
		/// <summary>
		/// Takes the same login form as GetUserFolders and ExecuteStorageSpaceQueryForUser.
		/// </summary>
		bool CallerCanAccessLogin(string login);

		/// <summary>
		/// Executes code IF CALLER has access to data within the <paramref name="login"/>
		/// </summary>
		/// <typeparam name="T">Return type.</typeparam>
		/// <param name="login">Access control depends on this value. MUST be "Edit" by the caller or worker role of this storage space folder.</param>
		/// <param name="act">Called only if login is "Edit" by the caller.</param>
		/// <param name="default">Generates default value.</param>
		T ExecuteStorageSpaceQueryForUser<T>(
				string login,
				string path,
				Func<ExecuteStorageSpaceQueryForUserArg, T> act,
				Func<T> @default = null);

		OrganizationStatistics GetStatisticsByPackage(int packageId);

		/// <summary>
		/// Both filters are nullable, and the result holds StorageSpaceFolder records rather than
		/// SystemFile entries.
		/// </summary>
		List<StorageSpaceFolder> GetEnterpriseFoldersFast(int? itemId, FolderType? folderType);

		#endregion
	}
}
