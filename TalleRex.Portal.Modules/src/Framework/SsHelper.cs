using System.Linq;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using S2dVolume = TalleRex.Providers.StorageSpaces.S2D.StorageVolume;

namespace TalleRex.Portal
{
    /// <summary>
    /// The storage spaces' grids (spaces, storage levels and Storage Spaces Direct volumes), paged by the enterprise server; a query filters the
    /// names (a part of the name matches), the counts are the server's totals for the same query.
    /// </summary>
    public class SsHelper
    {
        private const string NameColumn = "Name";

        public StorageSpaceLevel[] GetStorageSpaceLevelsPaged(int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.StorageSpaces.GetStorageSpaceLevelsPaged(NameColumn, Like(filterValue), sortColumn, startRowIndex, maximumRows).Levels
                ?? new StorageSpaceLevel[0];
        }

        public int GetStorageSpaceLevelsPagedCount(string filterValue)
        {
            return ES.Services.StorageSpaces.GetStorageSpaceLevelsPaged(NameColumn, Like(filterValue), null, 0, 0).RecordsCount;
        }

        public StorageSpace[] GetStorageSpacePaged(int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            return ES.Services.StorageSpaces.GetStorageSpacesPaged(NameColumn, Like(filterValue), sortColumn, startRowIndex, maximumRows, true).Spaces
                ?? new StorageSpace[0];
        }

        public int GetStorageSpacePagedCount(string filterValue)
        {
            return ES.Services.StorageSpaces.GetStorageSpacesPaged(NameColumn, Like(filterValue), null, 0, 0, false).RecordsCount;
        }

        public S2dVolume[] GetStorageVolumePaged(int maximumRows, int startRowIndex, string sortColumn, string filterValue)
        {
            var volumes = ES.Services.StorageSpaces.GetStorageVolumesPaged(NameColumn, Like(filterValue), sortColumn, startRowIndex, maximumRows, true).Volumes
                ?? new EnterpriseServer.Base.StorageSpaces.StorageVolume[0];
            return volumes.Select(volume => new S2dVolume
            {
                Id = volume.Id,
                Name = volume.Name,
                ServiceId = volume.ServiceId,
                Path = volume.Path,
                FileSystem = volume.FileSystem,
                DriveLetter = volume.DriveLetter,
                FileServer = volume.FileServer,
                SizeBytesPerformance = volume.SizeBytesPerformance,
                SizeBytesCapacity = volume.SizeBytesCapacity,
                UsedSizeBytes = volume.UsedSizeBytes,
                ActuallyUsedSizeBytes = volume.ActuallyUsedSizeBytes,
                IsEmpty = volume.IsEmpty,
                OccupiedByHyperV = volume.OccupiedByHyperV
            }).ToArray();
        }

        public int GetStoragVolumePagedCount(string filterValue)
        {
            return ES.Services.StorageSpaces.GetStorageVolumesPaged(NameColumn, Like(filterValue), null, 0, 0, false).RecordsCount;
        }

        private static string Like(string filterValue)
        {
            return "%" + filterValue + "%";
        }
    }
}
