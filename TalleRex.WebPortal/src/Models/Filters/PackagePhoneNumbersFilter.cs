namespace TalleRex.WebPortal.Models.Filters
{
	/// <summary>
	/// PackagePhoneNumbersFilter
	/// </summary>
	public class PackagePhoneNumbersFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Gets & Sets AccountType
		/// </summary>
		public string AccountTypes { get; set; }
		/// <summary>
		/// Gets & Sets Location ID
		/// </summary>
		public int DdlLocation { get; set; }
	}
}
