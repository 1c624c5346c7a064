namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// WebSitesEditSiteFilter
    /// </summary>
    public class WebSitesEditSiteFilter : SortedPageDataTableFilter
    {

    }
}
