namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// IPAddressesFilter
    /// </summary>
    public class IPAddressesFilter : SortedPageDataTableFilter
	{
		#region Properties

		/// <summary>
		/// Gets & Set Pool
		/// </summary>
		public int Pool { get; set; }

		/// <summary>
		/// Server Id
		/// </summary>
		public int? ServerId { get; set; }
		#endregion
	}
}
