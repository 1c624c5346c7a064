/*
 * Sorted, paged table filter with one extra NotAvailable string.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class O365SettingsFilter : SortedPageDataTableFilter
    {
        public string NotAvailable { get; set; }
    }
}
