using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.OS;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal
{
    /// <summary>
    /// The cloud folders' grids of an organization: its shared folders and their drive maps, paged by the enterprise
    /// server (esCynedexCloudFolders). Filtered by a user's login, the folders grid keeps the folders that user
    /// reaches and pages them here.
    /// </summary>
    public class EnterpriseStorageHelper
    {
        /// <summary>
        /// Storage Spaces Direct volumes are on offer when some service of the enterprise server supports them (asked
        /// once a request).
        /// </summary>
        public static bool S2DEnabled()
        {
            return PortalUtils.GetPerRequest("EnterpriseStorageHelper.S2DEnabled",
                () => (ES.Services.StorageSpaces.GetStorageVolumesSupportedServices() ?? new EnterpriseServer.Base.Servers.ServiceInfo[0]).Any());
        }

        public MappedDrive[] GetEnterpriseDriveMapsPaged(int itemId, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            return ES.Services.CloudFolders.GetDriveMapsPaged(itemId, filterValue, sortColumn, startRowIndex, maximumRows).PageItems
                ?? new MappedDrive[0];
        }

        public int GetEnterpriseDriveMapsPagedCount(int itemId, string filterValue)
        {
            return ES.Services.CloudFolders.GetDriveMapsPaged(itemId, filterValue, null, 0, 0).RecordsCount;
        }

        public IEnumerable<SharedFolderViewMModel> GetEnterpriseFoldersPaged(int itemId, string filterValue, string userLogin, int maximumRows,
            int startRowIndex, string sortColumn)
        {
            return GetFolders(itemId, filterValue, userLogin, maximumRows, startRowIndex, sortColumn, false);
        }

        /// <summary>
        /// The dashboard's rows carry the folders' usage and drive letters (sortColumn holds the column and its way).
        /// </summary>
        public IEnumerable<SharedFolderViewMModel> GetEnterpriseCloudFoldersPaged(int itemId, string filterValue, string userLogin, int maximumRows,
            int startRowIndex, string sortColumnWay, string sortWay, string sortColumn)
        {
            return GetFolders(itemId, filterValue, userLogin, maximumRows, startRowIndex, sortColumnWay, true);
        }

        public int GetEnterpriseFoldersPagedCount(int itemId, string filterValue, string userLogin)
        {
            if (String.IsNullOrEmpty(userLogin))
                return ES.Services.CloudFolders.GetEnterpriseFoldersPaged(itemId, false, false, 0, filterValue, null, 0, 0).RecordsCount;
            return UserFolders(itemId, filterValue, userLogin, null, false).Count();
        }

        private static IEnumerable<SharedFolderViewMModel> GetFolders(int itemId, string filterValue, string userLogin, int maximumRows,
            int startRowIndex, string sortColumn, bool loadUsages)
        {
            IEnumerable<SystemFile> folders = String.IsNullOrEmpty(userLogin)
                ? ES.Services.CloudFolders.GetEnterpriseFoldersPaged(itemId, loadUsages, loadUsages, 0, filterValue, sortColumn, startRowIndex, maximumRows).PageItems
                    ?? new SystemFile[0]
                : UserFolders(itemId, filterValue, userLogin, sortColumn, loadUsages).Skip(startRowIndex).Take(maximumRows);
            return folders.Select(folder => new SharedFolderViewMModel
            {
                Id = folder.Id,
                Name = folder.Name,
                Url = folder.Url,
                FRSMQuotaMB = folder.FRSMQuotaMB,
                Size = folder.Size,
                UsedSpaceInPer = folder.FRSMQuotaMB > 0 ? folder.Size * 100 / folder.FRSMQuotaMB : 0,
                DriverLetter = folder.DriveLetter,
                OrganizationId = itemId
            }).ToList();
        }

        private static IEnumerable<SystemFile> UserFolders(int itemId, string filterValue, string userLogin, string sortColumn, bool loadUsages)
        {
            var names = new HashSet<string>((ES.Services.CloudFolders.GetUserFolders(userLogin, false) ?? new SystemFile[0]).Select(f => f.Name),
                StringComparer.OrdinalIgnoreCase);
            var all = ES.Services.CloudFolders.GetEnterpriseFoldersPaged(itemId, loadUsages, loadUsages, 0, filterValue, sortColumn, 0, Int32.MaxValue).PageItems
                ?? new SystemFile[0];
            return all.Where(f => names.Contains(f.Name));
        }

        /// <summary>
        /// Whether machines may sit on storage spaces (VmGrid's storage column), a portal-wide answer: as S2DEnabled, some
        /// service of the enterprise server offers storage volumes.
        /// </summary>
        public static bool HyperVStorageEnabled()
        {
            return S2DEnabled();
        }

        /// <summary>The organization's personal folders (one per account), paged by the enterprise server.</summary>
        public IEnumerable<SharedFolderViewMModel> GetPersonalFoldersPaged(int itemId, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            var folders = ES.Services.CloudFolders.GetPersonalFoldersPaged(itemId, filterValue, sortColumn, startRowIndex, maximumRows, true).PageItems
                ?? new SystemFile[0];
            return folders.Select(folder => new SharedFolderViewMModel
            {
                Id = folder.Id,
                Name = folder.Name,
                Url = folder.Url,
                FRSMQuotaMB = folder.FRSMQuotaMB,
                Size = folder.Size,
                UsedSpaceInPer = folder.FRSMQuotaMB > 0 ? folder.Size * 100 / folder.FRSMQuotaMB : 0,
                DriverLetter = folder.DriveLetter,
                OrganizationId = itemId,
                AccountID = folder.AccountID
            }).ToList();
        }

        public int GetPersonalFoldersPagedCount(int itemId, string filterValue)
        {
            return ES.Services.CloudFolders.GetPersonalFoldersPaged(itemId, filterValue, null, 0, 0, false).RecordsCount;
        }
    }
}
