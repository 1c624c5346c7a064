/*
 * Reuses the sorted, paged grid filter unchanged, with no added fields.
 */
namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
    public class EmailSecurityRoutesFilter : SortedPageDataTableFilter
    {
    }
}
