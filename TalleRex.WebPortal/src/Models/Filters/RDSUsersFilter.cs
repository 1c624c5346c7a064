/*
 * Sorted, paged filter that also carries selected user ids as strings.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class RDSUsersFilter : SortedPageDataTableFilter
    {
        public string[] SelectedUsersIds { get; set; }
    }
}
