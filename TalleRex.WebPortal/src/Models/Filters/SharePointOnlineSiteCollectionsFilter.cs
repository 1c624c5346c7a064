/*
 * Sorted, paged filter adding account-type text and a DdlLocation number.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class SharePointOnlineSiteCollectionsFilter : SortedPageDataTableFilter
    {
        public string AccountTypes { get; set; }

        public int DdlLocation { get; set; }
    }
}
