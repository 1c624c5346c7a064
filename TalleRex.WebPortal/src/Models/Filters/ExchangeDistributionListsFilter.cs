/*
 * Adds a DdlLocation number and an account-type string to inherited sorted paging.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class ExchangeDistributionListsFilter : SortedPageDataTableFilter
    {
        public int DdlLocation { get; set; }

        public string AccountType { get; set; }
    }
}
