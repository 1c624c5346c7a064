namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// PhoneNumbersFilter
    /// </summary>
    public class PhoneNumbersFilter : SortedPageDataTableFilter
    {
		/// <summary>
		/// Server Id
		/// </summary>
		public int ServerId { get; set; }
	}
}
