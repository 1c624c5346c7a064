namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models
{
	/// <summary>
	///     Do not change names of property because this is used on export report sync tasks 
	/// </summary>
	public class ConnectWiseSyncContactsReportExcelData
	{
		/// <summary>
		/// All values are strings, so enums and numbers have to be formatted before export.
		/// </summary>
		public string CustomerUsername { get; set; }

		public string CustomerName { get; set; }

		public string OrganizationName { get; set; }

		public string ItemType { get; set; }

		public string Identifier { get; set; }

		public string Action { get; set; }

		public string SourceApplication { get; set; }

		public string DestinationApplication { get; set; }

		public string ErrorMessage { get; set; }

		public string Issue { get; set; }

		public string ContactsFound { get; set; }

		public string ContactUsed { get; set; }
	}
}
