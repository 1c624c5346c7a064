namespace TalleRex.WebPortal.Models.Filters.Lync
{
    /// <summary>
    /// SkypeWorkflowsFilter
    /// </summary>
    public class SkypeWorkflowsFilter : SortedPageDataTableFilter
    {

    }
}
