/*
 * Sorted, paged table filter that also carries a DriveImageSrc string.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class EnterpriseStorageDriveMapsFilter : SortedPageDataTableFilter
    {
        public string DriveImageSrc { get; set; }
    }
}
