/*
 * Sorted, paged table filter adding account-type text and a DdlLocation number.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class ExchangeContactsFilter : SortedPageDataTableFilter
    {
        public string AccountTypes { get; set; }

        public int DdlLocation { get; set; }
    }
}
