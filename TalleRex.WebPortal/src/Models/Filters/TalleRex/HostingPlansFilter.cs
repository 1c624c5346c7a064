namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// HostingPlansFilter
    /// </summary>
    public class HostingPlansFilter : SortedPageDataTableFilter
    {

    }
}
