/*
 * Adds a GSM site id to the common sorted, paged grid filter.
 */
using System.Web;

namespace TalleRex.WebPortal.Models.Filters.Belnetia
{
    public class BelnetiaSiteGroupsFilter: SortedPageDataTableFilter
    {
        public string GSMSiteId { get; set; }
    }
}
