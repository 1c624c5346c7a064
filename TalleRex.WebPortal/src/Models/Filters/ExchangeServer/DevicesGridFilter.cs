namespace TalleRex.WebPortal.Models.Filters.ExchangeServer
{
	/// <summary>
	/// DevicesGridFilter
	/// </summary>
	public class DevicesGridFilter: DevicesFilter
	{
		/// <summary>
		/// Gets & Sets ddlGridCustomers
		/// </summary>
		public string ddlGridCustomers { get; set; }

		/// <summary>
		/// Gets & Sets chkWorkstationOnly
		/// </summary>
		public string chkWorkstationOnly { get; set; }

		/// <summary>
		/// Gets & Sets chkServerOnly
		/// </summary>
		public string chkServerOnly { get; set; }
    }
}
