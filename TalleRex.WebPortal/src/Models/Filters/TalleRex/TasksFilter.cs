namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// TasksFilter
    /// </summary>
    public class TasksFilter : SortedPageDataTableFilter
    {

    }
}
