namespace TalleRex.WebPortal.Models.Filters.Lync
{
	/// <summary>
    /// SkypeGroupsFilter
    /// </summary>
    public class SkypeGroupsFilter : SortedPageDataTableFilter
    {

    }
}
