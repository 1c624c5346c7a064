/*
 * Sorted, paged filter adding account-type text and two integer location fields, DdlLocation and
 * locationSelectorFilter.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class OrganizationSecurityGroupsFilter : SortedPageDataTableFilter
    {
        public string AccountType { get; set; }

        public int DdlLocation { get; set; }

        public int locationSelectorFilter { get; set; }
    }
}
