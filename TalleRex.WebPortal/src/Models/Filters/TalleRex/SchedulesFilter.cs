namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// SchedulesFilter
    /// </summary>
    public class SchedulesFilter : SortedPageDataTableFilter
	{
		/// <summary>
		/// Gets & Sets Recursive
		/// </summary>
		public string Recursive { get; set; }

		/// <summary>
		/// checking if Is Recursive
		/// </summary>
		public bool IsRecursive => Recursive=="on" ? true:false;
		
	}
}
