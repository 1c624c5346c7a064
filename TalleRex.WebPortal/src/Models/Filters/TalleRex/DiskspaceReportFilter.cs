namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// DiskspaceReportFilter
    /// </summary>
    public class DiskspaceReportFilter : SortedPageDataTableFilter
    {

    }
}
