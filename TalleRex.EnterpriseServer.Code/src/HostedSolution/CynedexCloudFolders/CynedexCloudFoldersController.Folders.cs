using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using MappedDrive = TalleRex.Providers.HostedSolution.MappedDrive;
using PackageServiceInfo = TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo;
using CloudFoldersReport = TalleRex.EnterpriseServer.Base.ExchangeServer.CloudFoldersReport;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders
{
    /// <summary>
    /// Folder reads, deletes and renames, shares, drive maps (the organization's drive-map policy on
    /// its directory service, a map's path being the folder's UNC path) and the report workbook.
    /// </summary>
    public partial class CynedexCloudFoldersController
    {
        public SystemFile GetFolder(int itemId, string folderName, bool loadMappedDriveInfo = false, bool loadUsages = true)
        {
            return GetFolder(itemId, folderName, loadMappedDriveInfo, loadUsages, false, false);
        }

        /// <summary>
        /// The folder as the listings give it; null for an unknown folder. Usage and size both read
        /// the folder's size on its file server; SystemFile carries no WebDAV rules, so loadRules adds nothing.
        /// </summary>
        public SystemFile GetFolder(int itemId, string folderName, bool loadMappedDriveInfo, bool loadUsages, bool loadRules, bool loadSizeInBytes)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            if (folder == null)
                return null;

            var file = loadUsages || loadSizeInBytes ? WithUsage(folder) : ToSystemFile(folder);
            if (loadMappedDriveInfo)
                FillDriveLetters(itemId, new[] { file });
            return file;
        }

        /// <summary>The organization's shared folders, with their size and drive letters when asked for.</summary>
        public SystemFile[] GetEnterpriseFolders(int itemId, bool loadUsagesData = false, bool loadMappedDrives = false)
        {
            var files = GetEnterpriseFoldersFast(itemId, FolderType.System)
                .Select(folder => loadUsagesData ? WithUsage(folder) : ToSystemFile(folder))
                .ToArray();
            if (loadMappedDrives)
                FillDriveLetters(itemId, files);
            return files;
        }

        /// <summary>One page of the organization's personal folders, filtered by name.</summary>
        public SystemFilesPaged GetPersonalFoldersPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsages)
        {
            var ds = _dataProvider.GetEnterpriseFoldersPaged(itemId, FolderType.HomeFolder, "Name", filterValue, sortColumn, startRow, maximumRows);
            var folders = new List<StorageSpaceFolder>();
            var result = new SystemFilesPaged();
            if (ds != null && ds.Tables.Count > 1)
            {
                result.RecordsCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                ObjectUtils.FillCollectionFromDataView(folders, ds.Tables[1].DefaultView);
            }

            result.PageItems = folders.Select(folder => loadUsages ? WithUsage(folder) : ToSystemFile(folder)).ToArray();
            return result;
        }

        /// <summary>Removes the shared folder (share, files and row) and its drive map; an error for an unknown folder.</summary>
        public ResultObject DeleteFolder(int itemId, string folderName)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            if (folder == null)
                return Error("Folder not found");

            return DeleteFolderWithDriveMap(itemId, folder);
        }

        /// <summary>Removes the account's personal folder (share, files and row) and its drive map; an error when it has none of that name.</summary>
        public ResultObject DeletePersonalFolder(int itemId, int accountId, string folderName)
        {
            var folder = GetAccountPersonalFolder(itemId, accountId);
            if (folder == null || !string.Equals(folder.Name, folderName, StringComparison.OrdinalIgnoreCase))
                return Error("Personal folder not found");

            return DeleteFolderWithDriveMap(itemId, folder);
        }

        /// <summary>
        /// Renames the folder on its file server and in its row, and moves its drive map to the new
        /// name; the renamed folder, or null when the folder is unknown or was not renamed.
        /// </summary>
        public SystemFile RenameFolder(int itemId, string oldFolder, string newFolder)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, oldFolder);
            var org = _organizationController.Value.GetOrganization(itemId);
            if (folder == null || org == null)
                return null;

            var renamed = _storageSpacesController.Value.RenameStorageSpaceFolder(folder.StorageSpaceId, folder.Id, org.OrganizationId, folder.Path, newFolder);
            if (!renamed.IsSuccess)
                return null;

            _organizationController.Value.GetOrganizationProxy(org.ServiceId).ChangeDriveMapFolderPath(org.OrganizationId, oldFolder, newFolder);
            return GetFolder(itemId, newFolder);
        }

        /// <summary>Removes every folder of the organization and its drive-map policy.</summary>
        public ResultObject DeleteEnterpriseStorage(int packageId, int itemId)
        {
            var result = new ResultObject { IsSuccess = true };
            foreach (var folder in GetEnterpriseFoldersFast(itemId, null))
            {
                var deleted = _storageSpacesController.Value.DeleteStorageSpaceFolder(folder.StorageSpaceId, folder.Id);
                if (!deleted.IsSuccess)
                    result.ErrorCodes.AddRange(deleted.ErrorCodes);
            }

            var org = _organizationController.Value.GetOrganization(itemId);
            if (org != null)
            {
                try
                {
                    _organizationController.Value.GetOrganizationProxy(org.ServiceId).DeleteMappedDrivesGPO(org.OrganizationId);
                }
                catch (Exception ex)
                {
                    result.AddError("Drive maps not deleted", ex);
                }
            }

            result.IsSuccess = result.ErrorCodes.Count == 0;
            return result;
        }

        /// <summary>"Read-Write" gives change rights, "Read-Only" read rights, to the permission's account.</summary>
        public SharePermission ConvertToSharePermission(ESPermission esPermission)
        {
            return new SharePermission
            {
                Name = esPermission.Account,
                Change = string.Equals(esPermission.Access, "Read-Write", StringComparison.OrdinalIgnoreCase),
                Read = string.Equals(esPermission.Access, "Read-Only", StringComparison.OrdinalIgnoreCase)
            };
        }

        /// <summary>Shares the folder of the space under the organization's share name for the permissions' accounts.</summary>
        public StorageSpaceFolderShare SetCloudFolderShare(string orgId, string folderName, string path, int storageSpaceId, ESPermission[] permissions, StringDictionary providerSettings)
        {
            var storageSpaces = _storageSpacesController.Value;
            return storageSpaces.ShareStorageSpaceFolderInternal(storageSpaceId, path, storageSpaces.GenerateShareName(orgId, folderName),
                (permissions ?? new ESPermission[0]).Select(ConvertToSharePermission).ToArray());
        }

        /// <summary>Maps the letter (labelled as given) to the folder's share for the organization.</summary>
        public ResultObject CreateMappedDrive(int itemId, string driveLetter, string labelAs, string folderName)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            var org = _organizationController.Value.GetOrganization(itemId);
            if (folder == null || org == null)
                return Error("Folder not found");

            try
            {
                _organizationController.Value.GetOrganizationProxy(org.ServiceId).CreateMappedDrive(org.OrganizationId, driveLetter, labelAs, folder.UncPath);
                return new ResultObject { IsSuccess = true };
            }
            catch (Exception ex)
            {
                var result = new ResultObject();
                result.AddError("Drive map not created", ex);
                return result;
            }
        }

        /// <summary>Removes the drive map of the folder's share.</summary>
        public ResultObject DeleteMappedDrive(int itemId, string folderName)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, folderName);
            if (folder == null)
                return Error("Folder not found");

            return DeleteDriveMapsByPath(itemId, new[] { folder.UncPath });
        }

        /// <summary>One page of the organization's drive maps, each with its folder.</summary>
        public MappedDrivesPaged GetDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var folders = GetEnterpriseFoldersFast(itemId, null);
            var drives = GetDriveMaps(itemId);
            foreach (var drive in drives)
            {
                var folder = folders.FirstOrDefault(f => string.Equals(f.UncPath, drive.Path, StringComparison.OrdinalIgnoreCase));
                drive.Folder = folder == null ? null : ToSystemFile(folder);
            }

            return PageDriveMaps(drives, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>One page of the organization's drive maps whose path is no folder's share any more.</summary>
        public MappedDrivesPaged GetEnterpriseAbandonedDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var uncPaths = new HashSet<string>(GetEnterpriseFoldersFast(itemId, null).Select(f => f.UncPath).Where(p => p != null), StringComparer.OrdinalIgnoreCase);
            var drives = GetDriveMaps(itemId).Where(d => d.Path == null || !uncPaths.Contains(d.Path)).ToArray();
            return PageDriveMaps(drives, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>Removes the drive maps of the given paths.</summary>
        public ResultObject DeleteAbandonedDrives(int itemId, string[] foldersPath)
        {
            return DeleteDriveMapsByPath(itemId, foldersPath ?? new string[0]);
        }

        /// <summary>The letters the organization's drive maps use.</summary>
        public string[] GetUsedDriveLetters(int itemId)
        {
            return GetDriveMaps(itemId).Select(d => d.DriveLetter).Where(l => !string.IsNullOrEmpty(l))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>The organization's shared folders that no drive map points at.</summary>
        public SystemFile[] GetNotMappedEnterpriseFolders(int itemId)
        {
            var paths = new HashSet<string>(GetDriveMaps(itemId).Select(d => d.Path).Where(p => p != null), StringComparer.OrdinalIgnoreCase);
            return GetEnterpriseFoldersFast(itemId, FolderType.System)
                .Where(f => f.UncPath == null || !paths.Contains(f.UncPath))
                .Select(ToSystemFile).ToArray();
        }

        /// <summary>The report as one sheet, "CloudFoldersReport".</summary>
        public MemoryStream GenerateCloudFoldersReportExcelData(List<CloudFoldersReport> deviceReports)
        {
            var columns = new CloudFoldersReportManager(deviceReports, _taskManager).GenerateReportExcelData();
            var sheets = new List<ExcelSheetReportData> { new ExcelSheetReportData { Name = "CloudFoldersReport", Columns = columns } };
            return new ExcelReportGenerator(sheets).Generate();
        }

        /// <summary>
        /// One page of the organization's shared folders, filtered by name; the account's personal
        /// folder (when an account is given and has one) comes after the page. A failure reading
        /// sizes or drive maps is written to the log and leaves them out, unless throwOnError.
        /// SystemFile carries no WebDAV rules, so getWebDavRules adds nothing.
        /// </summary>
        public SystemFilesPaged GetEnterpriseFoldersPaged(int itemId, bool loadUsagesData, bool loadMappedDrives, int personalFolderAccountId,
            string filterValue, string sortColumn, int startRow, int maximumRows, bool throwOnError = false, bool getWebDavRules = false)
        {
            var ds = _dataProvider.GetEnterpriseFoldersPaged(itemId, FolderType.System, "Name", filterValue, sortColumn, startRow, maximumRows);
            var folders = new List<StorageSpaceFolder>();
            var result = new SystemFilesPaged();
            if (ds != null && ds.Tables.Count > 1)
            {
                result.RecordsCount = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                ObjectUtils.FillCollectionFromDataView(folders, ds.Tables[1].DefaultView);
            }

            if (personalFolderAccountId > 0)
            {
                var personal = GetAccountPersonalFolder(itemId, personalFolderAccountId);
                if (personal != null)
                    folders.Add(personal);
            }

            var files = folders.Select(ToSystemFile).ToArray();
            try
            {
                if (loadUsagesData)
                    foreach (var (file, folder) in files.Zip(folders))
                        file.Size = _storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId).SizeInBytes;
                if (loadMappedDrives)
                    FillDriveLetters(itemId, files);
            }
            catch (Exception ex)
            {
                if (throwOnError)
                    throw;
                _taskManager.WriteError(ex, "Folder sizes or drive maps of organization {0} not read", itemId.ToString());
            }

            result.PageItems = files;
            return result;
        }

        /// <summary>The organization's shared folders from their rows alone (SystemFile carries no WebDAV rules).</summary>
        public List<SystemFile> GetEnterpriseSharedFoldersFast(int itemId, bool getWebDavRules = false)
        {
            return GetEnterpriseFoldersFast(itemId, FolderType.System).Select(ToSystemFile).ToList();
        }

        /// <summary>
        /// Sets the folder's quota (MB) and maps it to the given letter (an empty letter leaves its
        /// drive map as it is).
        /// </summary>
        public void SetESGeneralSettings(int itemId, SystemFile folder, bool directoyBrowsingEnabled, int quota, QuotaType quotaType, string driveLetter)
        {
            var quotaResult = _storageSpacesController.Value.SetStorageSpaceFolderQuota(folder.StorageSpaceId, folder.Id, (long)quota * 1024 * 1024, quotaType);
            if (!quotaResult.IsSuccess)
                throw new InvalidOperationException("The quota of folder " + folder.Name + " was not set: " + string.Join("; ", quotaResult.ErrorCodes));

            if (string.IsNullOrEmpty(driveLetter) || string.IsNullOrEmpty(folder.UncPath))
                return;

            var current = GetDriveMaps(itemId).FirstOrDefault(d => string.Equals(d.Path, folder.UncPath, StringComparison.OrdinalIgnoreCase));
            if (current != null && string.Equals(current.DriveLetter, driveLetter, StringComparison.OrdinalIgnoreCase))
                return;

            if (current != null)
                ThrowIfError(DeleteDriveMapsByPath(itemId, new[] { folder.UncPath }));
            ThrowIfError(CreateMappedDrive(itemId, driveLetter, folder.Name, folder.Name));
        }

        /// <summary>
        /// Makes the account's personal folder (quota in MB) in the best space of the cloud-folders
        /// group, shared read-write for the account, and maps it to the letter when one is given.
        /// </summary>
        public ResultObject CreatePersonalFolder(int itemId, int accountId, string folderName, int quota, QuotaType quotaType, string driveLetter = "")
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            var account = org == null ? null : _organizationController.Value.GetAccount(itemId, accountId);
            if (account == null)
                return Error("Account not found");

            var quotaInBytes = (long)quota * 1024 * 1024;
            var space = _storageSpacesController.Value.FindBestStorageSpaceService(org.PackageId, ResourceGroups.EnterpriseStorage, quotaInBytes, quotaType);
            if (!space.IsSuccess)
                return space;

            var share = ConvertToSharePermission(new ESPermission { Account = account.AccountName, Access = "Read-Write" });
            var created = _storageSpacesController.Value.CreateStorageSpaceFolder(space.Value, org.OrganizationId, folderName, quotaInBytes, quotaType,
                new[] { share }, null, itemId, accountId, FolderType.HomeFolder);
            if (!created.IsSuccess || string.IsNullOrEmpty(driveLetter))
                return created;

            return CreateMappedDrive(itemId, driveLetter, folderName, folderName);
        }

        /// <summary>
        /// The organization's folder becomes the account's personal folder, renamed to the
        /// personal name when that differs.
        /// </summary>
        public ResultObject SetFolderAsPersonal(int itemId, int accountId, string sourceFolderName, string personalFolderName)
        {
            var folder = _dataProvider.GetEnterpriseFolder(itemId, sourceFolderName);
            if (folder == null)
                return Error("Folder not found");

            if (!string.IsNullOrEmpty(personalFolderName) && !string.Equals(personalFolderName, folder.Name, StringComparison.Ordinal)
                && RenameFolder(itemId, folder.Name, personalFolderName) == null)
                return Error("Folder was not renamed");

            _dataProvider.SetAccountToStorageSpaceFolder(folder.Id, accountId, FolderType.HomeFolder);
            return new ResultObject { IsSuccess = true };
        }

        /// <summary>The personal folder leaves its account and stays as a shared folder of the organization.</summary>
        public void DetachFolder(int folderId)
        {
            _dataProvider.SetAccountToStorageSpaceFolder(folderId, null, FolderType.System);
        }

        private static void ThrowIfError(ResultObject result)
        {
            if (!result.IsSuccess)
                throw new InvalidOperationException(string.Join("; ", result.ErrorCodes));
        }

        /// <summary>
        /// The folders of the organization (or, for 0, of every cloud-folders organization of the
        /// user), grouped by their customer: quota and size in Gb, usage, files and drive letter;
        /// a folder whose size cannot be read carries the error as its message.
        /// </summary>
        public List<CloudFoldersReport> GetCloudFoldersReport(int userId, int organizationId, bool includeSharedFolders, bool includePersonalFolders)
        {
            var organizations = organizationId > 0
                ? new[] { _organizationController.Value.GetOrganization(organizationId) }.Where(o => o != null).ToList()
                : _organizationController.Value.GetCloudFoldersOrganizationsByUserId(userId) ?? new List<Organization>();

            var reports = new List<CloudFoldersReport>();
            foreach (var customer in organizations.GroupBy(o => o.UserId))
            {
                var user = _userController.Value.GetUserInternally(customer.Key);
                var report = new CloudFoldersReport
                {
                    CustomerName = user?.Username,
                    CustomerEmail = user?.Email,
                    Organizations = new List<TalleRex.EnterpriseServer.Base.ExchangeServer.CloudFoldersReportItemOrganization>()
                };

                foreach (var org in customer)
                {
                    var folders = new List<StorageSpaceFolder>();
                    if (includeSharedFolders)
                        folders.AddRange(GetEnterpriseFoldersFast(org.Id, FolderType.System));
                    if (includePersonalFolders)
                        folders.AddRange(GetEnterpriseFoldersFast(org.Id, FolderType.HomeFolder));

                    MappedDrive[] drives;
                    try
                    {
                        drives = folders.Count == 0 ? new MappedDrive[0] : GetDriveMaps(org.Id);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Drive maps of organization {0} not read", org.Name);
                        drives = new MappedDrive[0];
                    }

                    report.Organizations.Add(new TalleRex.EnterpriseServer.Base.ExchangeServer.CloudFoldersReportItemOrganization
                    {
                        OrganizationName = org.Name,
                        CloudFolders = folders.Select(folder => ToReportFolder(folder, drives)).ToList()
                    });
                }

                reports.Add(report);
            }

            return reports;
        }

        private TalleRex.EnterpriseServer.Base.ExchangeServer.CloudFoldersReportItemFolder ToReportFolder(StorageSpaceFolder folder, MappedDrive[] drives)
        {
            const decimal bytesInGb = 1024m * 1024m * 1024m;
            var quota = Math.Round(folder.FsrmQuotaSizeBytes / bytesInGb, 2);
            var row = new TalleRex.EnterpriseServer.Base.ExchangeServer.CloudFoldersReportItemFolder
            {
                Type = folder.FolderType == FolderType.HomeFolder ? "Personal" : "Shared",
                Name = folder.Name,
                DriveLetter = drives.FirstOrDefault(d => folder.UncPath != null && string.Equals(d.Path, folder.UncPath, StringComparison.OrdinalIgnoreCase))?.DriveLetter,
                Quota = quota,
                QuotaType = folder.FsrmQuotaType.ToString(),
                AdministratorEmail = folder.AdministratorEmail,
                GenerateNotification = folder.LimitPercent?.ToString(),
                SizeUnits = "Gb",
                FilesCount = -1
            };

            try
            {
                var stats = _storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId);
                row.Size = Math.Round(stats.SizeInBytes / bytesInGb, 2);
                row.FilesCount = stats.FilesCount;
                row.UsagePercentage = folder.FsrmQuotaSizeBytes > 0 ? (int)(stats.SizeInBytes * 100 / folder.FsrmQuotaSizeBytes) : 0;
                row.OverQuota = folder.FsrmQuotaSizeBytes > 0 && stats.SizeInBytes > folder.FsrmQuotaSizeBytes ? "Yes" : "No";
            }
            catch (Exception ex)
            {
                row.Message = ex.Message;
            }

            return row;
        }

        /// <summary>True when the login names an organization account the caller may access.</summary>
        public bool CallerCanAccessLogin(string login)
        {
            if (string.IsNullOrEmpty(login))
                return false;

            var account = _organizationController.Value.GetAccountByUserPrincipalName(login);
            return account != null && _securityContext.HasAccessToExchangeAccount(account.AccountId);
        }

        /// <summary>Re-evaluates the account's user roles, which stores its compliance status.</summary>
        public async global::System.Threading.Tasks.Task RefreshUserRolesStatusAsync(int itemId, int accountId)
        {
            await _userRoleComplianceService.Value.CheckUserCompliance(itemId, accountId);
        }

        /// <summary>The cloud-folder figures of the organization's hosting space (all its organizations).</summary>
        public OrganizationStatistics GetStatistics(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            return org == null ? new OrganizationStatistics() : GetSpaceStatistics(org.PackageId, 0);
        }

        /// <summary>As GetStatistics, with the organization's own share in the "current organization" figures.</summary>
        public OrganizationStatistics GetStatisticsByOrganization(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            return org == null ? new OrganizationStatistics() : GetSpaceStatistics(org.PackageId, itemId);
        }

        public OrganizationStatistics GetStatisticsByPackage(int packageId)
        {
            return GetSpaceStatistics(packageId, 0);
        }

        /// <summary>
        /// The space's cloud-folder quotas (folders, personal folders, disk space in MB) against
        /// the folders its organizations hold and the MB their shared folders' quotas take; the
        /// "current organization" figures count the given organization alone.
        /// </summary>
        private OrganizationStatistics GetSpaceStatistics(int packageId, int currentItemId)
        {
            var stats = new OrganizationStatistics
            {
                AllocatedEnterpriseStorageFolders = _packageController.Value.GetPackageQuota(packageId, "EnterpriseStorage.Folders")?.QuotaAllocatedValue ?? 0,
                AllocatedEnterpriseStoragePersonalFolders = _packageController.Value.GetPackageQuota(packageId, "EnterpriseStorage.PersonalFolders")?.QuotaAllocatedValue ?? 0,
                AllocatedEnterpriseStorageSpace = _packageController.Value.GetPackageQuota(packageId, "EnterpriseStorage.DiskStorageSpace")?.QuotaAllocatedValue ?? 0
            };

            foreach (var org in _organizationController.Value.GetOrganizations(packageId, false) ?? new List<Organization>())
            {
                var shared = GetEnterpriseFoldersFast(org.Id, FolderType.System);
                var personal = GetEnterpriseFoldersFast(org.Id, FolderType.HomeFolder);
                var usedMb = (int)(shared.Sum(f => f.FsrmQuotaSizeBytes) / (1024 * 1024));

                stats.CreatedEnterpriseStorageFolders += shared.Count;
                stats.CreatedEnterpriseStoragePersonalFolders += personal.Count;
                stats.UsedEnterpriseStorageSpace += usedMb;
                if (org.Id == currentItemId)
                {
                    stats.CreatedEnterpriseStorageFoldersCurrentOrganization = shared.Count;
                    stats.CreatedEnterpriseStoragePersonalFoldersCurrentOrganization = personal.Count;
                    stats.UsedEnterpriseStorageSpaceCurrentOrganization = usedMb;
                }
            }

            return stats;
        }

        /// <summary>
        /// Makes the organization's shared folder (quota in MB) in the best space of the
        /// cloud-folders group, shared read-write for the organization's default security groups
        /// when asked, and maps it to the letter when one is given.
        /// </summary>
        public ResultObject CreateFolder(int itemId, string folderName, int quota, QuotaType quotaType, bool addDefaultGroup, string driveLetter)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                return Error("Organization not found");

            var quotaInBytes = (long)quota * 1024 * 1024;
            var space = _storageSpacesController.Value.FindBestStorageSpaceService(org.PackageId, ResourceGroups.EnterpriseStorage, quotaInBytes, quotaType);
            if (!space.IsSuccess)
                return space;

            var shares = new SharePermission[0];
            if (addDefaultGroup)
                shares = (_organizationController.Value.GetOrganizationSecurityGroupsPaged(itemId, null, null, null, 0, int.MaxValue, 0)?.PageItems ?? new ExchangeAccount[0])
                    .Where(group => group.AccountType == ExchangeAccountType.DefaultSecurityGroup)
                    .Select(group => ConvertToSharePermission(new ESPermission { Account = group.AccountName, Access = "Read-Write", IsGroup = true }))
                    .ToArray();

            var created = _storageSpacesController.Value.CreateStorageSpaceFolder(space.Value, org.OrganizationId, folderName, quotaInBytes, quotaType,
                shares, null, itemId, null, FolderType.System);
            if (!created.IsSuccess || string.IsNullOrEmpty(driveLetter))
                return created;

            return CreateMappedDrive(itemId, driveLetter, folderName, folderName);
        }

        /// <summary>
        /// The chart of allocated cloud-folder space in GB: one item per folder (category its kind,
        /// group its name, value its quota), with the space the folders use in GB. The system-level
        /// mode takes the folders of every organization.
        /// </summary>
        public CloudFoldersResourcesDataChart GetResourcesData(int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode)
        {
            const decimal bytesInGb = 1024m * 1024m * 1024m;
            var chart = new CloudFoldersResourcesDataChart
            {
                Dimension = "GB",
                SelectedResourceCategory = resourceCategory,
                SelectedResourceGroup = resourceGroup
            };

            int? item = isSystemLevelMode ? null : itemId;
            var folders = GetEnterpriseFoldersFast(item, FolderType.System).Select(f => ("Shared folders", f))
                .Concat(GetEnterpriseFoldersFast(item, FolderType.HomeFolder).Select(f => ("Personal folders", f)));
            foreach (var (category, folder) in folders)
            {
                chart.Items.Add(new ResourcesItemChart(category, folder.Name, folder.Name, Math.Round(folder.FsrmQuotaSizeBytes / bytesInGb, 2)));
                try
                {
                    chart.UsedSpaceGb += Math.Round(_storageSpacesController.Value.GetFolderStats(folder.Path, folder.StorageSpaceId).SizeInBytes / bytesInGb, 2);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning(ex, "Size of folder {0} not read", folder.Name);
                }
            }

            return chart;
        }

        /// <summary>
        /// The organization's folders (names holding the filter, sorted by name, "DESC" reversing)
        /// with their space and the migration steps done towards the destination space: 2 when
        /// the folder stands there, 1 when its file structure was copied there, else 0.
        /// </summary>
        public List<SpaceMigrationFolder> GetMigrationFolders(int orgId, int destinationCloudServiceId, int destinationSpaceId, string filter, string sort)
        {
            var org = _organizationController.Value.GetOrganization(orgId);
            var spaceNames = new Dictionary<int, string>();
            var folders = GetEnterpriseFoldersFast(orgId, null)
                .Where(f => string.IsNullOrEmpty(filter) || (f.Name ?? string.Empty).Contains(filter, StringComparison.OrdinalIgnoreCase))
                .Select(folder =>
                {
                    if (!spaceNames.TryGetValue(folder.StorageSpaceId, out var spaceName))
                        spaceNames[folder.StorageSpaceId] = spaceName = _storageSpacesController.Value.GetStorageSpaceLiteById(folder.StorageSpaceId)?.Name;

                    var stage = folder.StorageSpaceId == destinationSpaceId ? null : _dataProvider.GetStorageMigrationFolder(folder.Id);
                    return new SpaceMigrationFolder
                    {
                        Id = folder.Id,
                        PackageId = org?.PackageId ?? 0,
                        Name = folder.Name,
                        Domain = folder.Domain?.ToLower(),
                        UncPath = folder.UncPath,
                        StorageSpaceId = folder.StorageSpaceId,
                        StorageSpaceName = spaceName,
                        StepsDone = folder.StorageSpaceId == destinationSpaceId ? 2 : stage != null && stage.StorageSpaceId == destinationSpaceId ? 1 : 0
                    };
                });

            var descending = (sort ?? string.Empty).TrimEnd().EndsWith(" DESC", StringComparison.OrdinalIgnoreCase);
            return (descending ? folders.OrderByDescending(f => f.Name, StringComparer.OrdinalIgnoreCase) : folders.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>The web services of the caller's hosting spaces.</summary>
        public List<PackageServiceInfo> GetWebServices()
        {
            return _dataProvider.GetUserWebServices(_securityContext.User.UserId);
        }

        /// <summary>The hosting space's web sites, each marked as on or off the destination space and service.</summary>
        public List<SpaceMigrationWebsite> GetMigrationWebsites(int packageId, int destinationSpaceId, int destServiceId)
        {
            return (_webServerController.Value.GetWebSites(packageId, false) ?? new List<TalleRex.Providers.Base.Web.WebSite>())
                .Select(site => new SpaceMigrationWebsite(site, destinationSpaceId, destServiceId))
                .ToList();
        }

        private ResultObject DeleteFolderWithDriveMap(int itemId, StorageSpaceFolder folder)
        {
            var result = _storageSpacesController.Value.DeleteStorageSpaceFolder(folder.StorageSpaceId, folder.Id);
            if (result.IsSuccess && !string.IsNullOrEmpty(folder.UncPath) && GetDriveMaps(itemId).Any(d => string.Equals(d.Path, folder.UncPath, StringComparison.OrdinalIgnoreCase)))
                return DeleteDriveMapsByPath(itemId, new[] { folder.UncPath });
            return result;
        }

        private ResultObject DeleteDriveMapsByPath(int itemId, IEnumerable<string> paths)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                return Error("Organization not found");

            var result = new ResultObject { IsSuccess = true };
            var proxy = _organizationController.Value.GetOrganizationProxy(org.ServiceId);
            foreach (var path in paths.Where(p => !string.IsNullOrEmpty(p)))
            {
                try
                {
                    proxy.DeleteMappedDriveByPath(org.OrganizationId, path);
                }
                catch (Exception ex)
                {
                    result.AddError("Drive map not deleted: " + path, ex);
                }
            }

            return result;
        }

        /// <summary>The organization's drive maps; none for an unknown organization.</summary>
        private MappedDrive[] GetDriveMaps(int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId);
            if (org == null)
                return new MappedDrive[0];
            return _organizationController.Value.GetOrganizationProxy(org.ServiceId).GetDriveMaps(org.OrganizationId) ?? new MappedDrive[0];
        }

        private void FillDriveLetters(int itemId, IEnumerable<SystemFile> files)
        {
            var drives = GetDriveMaps(itemId);
            foreach (var file in files)
                file.DriveLetter = drives.FirstOrDefault(d => file.UncPath != null && string.Equals(d.Path, file.UncPath, StringComparison.OrdinalIgnoreCase))?.DriveLetter;
        }

        /// <summary>Drive maps whose letter, label or path holds the filter (its % wildcards dropped), sorted by the named column, one page.</summary>
        private static MappedDrivesPaged PageDriveMaps(IEnumerable<MappedDrive> drives, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var filter = (filterValue ?? string.Empty).Replace("%", string.Empty);
            var list = drives.Where(d => filter.Length == 0
                || (d.DriveLetter ?? string.Empty).Contains(filter, StringComparison.OrdinalIgnoreCase)
                || (d.LabelAs ?? string.Empty).Contains(filter, StringComparison.OrdinalIgnoreCase)
                || (d.Path ?? string.Empty).Contains(filter, StringComparison.OrdinalIgnoreCase)).ToList();

            var sort = (sortColumn ?? string.Empty).Trim();
            var descending = sort.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase);
            Func<MappedDrive, string> key = sort.StartsWith("LabelAs", StringComparison.OrdinalIgnoreCase) ? d => d.LabelAs
                : sort.StartsWith("Path", StringComparison.OrdinalIgnoreCase) ? d => d.Path
                : d => d.DriveLetter;
            list = (descending ? list.OrderByDescending(key, StringComparer.OrdinalIgnoreCase) : list.OrderBy(key, StringComparer.OrdinalIgnoreCase)).ToList();

            return new MappedDrivesPaged
            {
                RecordsCount = list.Count,
                PageItems = list.Skip(Math.Max(startRow, 0)).Take(maximumRows > 0 ? maximumRows : list.Count).ToArray()
            };
        }

        private static ResultObject Error(string errorCode)
        {
            var result = new ResultObject();
            result.AddError(errorCode);
            return result;
        }
    }
}
