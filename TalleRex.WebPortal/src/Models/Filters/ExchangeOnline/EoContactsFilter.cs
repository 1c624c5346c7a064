namespace TalleRex.WebPortal.Models.Filters.ExchangeOnline
{
	/// <summary>
	/// EoContactsFilter
	/// </summary>
	public class EoContactsFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Edit item
        /// </summary>
        public string EditUrlValue { get; set; }
    }
}
