namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// ChocoSourcesFilter
    /// </summary>
    public class ChocoSourcesFilter : SortedPageDataTableFilter
    {

    }
}
