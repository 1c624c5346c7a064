/*
 * Sorted, paged filter with a DdlLocation number and an account-type string.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class ExchangeJournalRulesFilter : SortedPageDataTableFilter
    {
        public int DdlLocation { get; set; }

        public string AccountType { get; set; }
    }
}
