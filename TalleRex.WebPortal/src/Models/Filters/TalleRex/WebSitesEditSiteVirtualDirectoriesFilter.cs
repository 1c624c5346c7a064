namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// WebSitesEditSiteVirtualDirectoriesFilter
    /// </summary>
    public class WebSitesEditSiteVirtualDirectoriesFilter : SortedPageDataTableFilter
    {

    }
}
