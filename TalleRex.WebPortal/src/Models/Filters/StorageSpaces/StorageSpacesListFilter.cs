using System.Web;

namespace TalleRex.WebPortal.Models.Filters.StorageSpaces
{
    /// <summary>
    /// StorageSpacesListFilter
    /// </summary>
    public class StorageSpacesListFilter : SortedPageDataTableFilter
    {
    }
}
