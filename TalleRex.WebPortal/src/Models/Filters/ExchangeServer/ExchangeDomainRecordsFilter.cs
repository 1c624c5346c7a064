namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// ExchangeDomainRecordsFilter
	/// </summary>
	public class ExchangeDomainRecordsFilter: SortedPageDataTableFilter
	{
		/// <summary>
		/// Gets & Sets id
		/// </summary>
		public int DomainID { get; set; }
	}
}
