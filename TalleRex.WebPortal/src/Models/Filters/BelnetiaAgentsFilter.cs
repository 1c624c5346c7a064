/*
 * Extends the sorted, paged grid filter with a GSM site id and two visibility flags.
 */
using System.Web;

namespace TalleRex.WebPortal.Models.Filters
{
    public class BelnetiaAgentsFilter: SortedPageDataTableFilter
    {
        public string GSMSiteId { get; set; }
        public bool ShowNoContact { get; set; }
        public bool ShowDeactivated { get; set; }
    }
}
