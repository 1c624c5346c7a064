/*
 * Sorted, paged table filter with a single extra Recursive flag.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class OrganizationsFilter : SortedPageDataTableFilter
    {
        public bool Recursive { get; set; }
    }
}
