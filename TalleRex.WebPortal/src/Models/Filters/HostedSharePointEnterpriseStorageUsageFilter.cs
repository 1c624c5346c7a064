/*
 * Inherits sorted paging and adds account-type text plus a DdlLocation number.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class HostedSharePointEnterpriseStorageUsageFilter : SortedPageDataTableFilter
    {
        public string AccountTypes { get; set; }

        public int DdlLocation { get; set; }
    }
}
