using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;

namespace TalleRex.Portal
{
    /// <summary>
    /// The storage spaces' grids (spaces and storage levels), paged by the enterprise server; a query filters the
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

        private static string Like(string filterValue)
        {
            return "%" + filterValue + "%";
        }
    }
}
