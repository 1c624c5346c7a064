/*
 * Adds start and end date texts, kept unparsed, to the sorted, paged filter.
 */
using System.Web;

namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
    public class BandwidthReportFilter : SortedPageDataTableFilter
    {
        public string calStartDate { get; set; }
        public string calEndDate { get; set; }
    }
}
