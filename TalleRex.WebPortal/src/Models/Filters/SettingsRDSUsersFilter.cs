/*
 * Sorted, paged filter with one extra integer, SelectedItemId.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class SettingsRDSUsersFilter : SortedPageDataTableFilter
    {
        public int SelectedItemId { get; set; }
    }
}
