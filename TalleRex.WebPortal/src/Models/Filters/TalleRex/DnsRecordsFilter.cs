namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// DnsRecordsFilter
    /// </summary>
    public class DnsRecordsFilter
	{
		/// <summary>
		/// Web site Id
		/// </summary>
		public string ServiceIdValue { get; set; }

		/// <summary>
		/// Server id
		/// </summary>
		public string ServerIdValue { get; set; }

		/// <summary>
		/// Package id
		/// </summary>
		public string PackageIdValue { get; set; }
	}
}
