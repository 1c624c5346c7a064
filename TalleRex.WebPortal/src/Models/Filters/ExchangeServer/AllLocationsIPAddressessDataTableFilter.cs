namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// AllLocationsIPAddressessDataTableFilter
	/// </summary>
	public class AllLocationsIPAddressessDataTableFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Gets Or Sets DdlLocation
		/// </summary>
		public int FilterDdlLocation { get; set; }
	}
}
