namespace TalleRex.WebPortal.Models.Filters.Lync
{
	/// <summary>
    /// LyncFederationDomainsFilter
    /// </summary>
    public class LyncFederationDomainsFilter : SortedPageDataTableFilter
    {

    }
}
