namespace TalleRex.WebPortal.Models.Filters.Lync
{
    /// <summary>
    /// SkypeQueuesFilter
    /// </summary>
    public class SkypeQueuesFilter : SortedPageDataTableFilter
    {

    }
}
