using System.Web;

namespace TalleRex.WebPortal.Models.Filters.StorageSpaces
{
    /// <summary>
    /// SpaceStorageLevelsListFilter
    /// </summary>
    public class SpaceStorageLevelsListFilter : SortedPageDataTableFilter
    {
    }
}
