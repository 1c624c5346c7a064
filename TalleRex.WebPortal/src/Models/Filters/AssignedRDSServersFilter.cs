/*
 * Adds no fields; paging, sorting and search come from SortedPageDataTableFilter.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class AssignedRDSServersFilter : SortedPageDataTableFilter
    {
    }
}
