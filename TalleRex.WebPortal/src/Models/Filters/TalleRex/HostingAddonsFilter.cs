namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// HostingAddonsFilter
    /// </summary>
    public class HostingAddonsFilter : SortedPageDataTableFilter
    {

    }
}
