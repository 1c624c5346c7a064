/*
 * Flattens a ticket sync report row into strings for export. Customer, space and organization
 * context sits beside the ticket fields, and even numeric values such as the ticket id and budget
 * hours are held as text, so any formatting has to be done before the row is built.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models
{
	/// <summary>
	///     Do not change names of property because this is used on export report sync tasks 
	/// </summary>
	public class ConnectWiseSyncTicketsInfoReportExcelData
	{
		public string CustomerUsername { get; set; }

		public string CustomerName { get; set; }

		public string SpaceName { get; set; }

		public string OrganizationName { get; set; }

		public string ItemType { get; set; }

		public string Action { get; set; }

		public string TicketId { get; set; }

		public string Summary { get; set; }

		public string InitialDescription { get; set; }

		public string CompanyIdentifier { get; set; }

		public string BoardName { get; set; }

		public string TypeName { get; set; }

		public string SubTypeName { get; set; }

		public string PriorityName { get; set; }

		public string BudgetHours { get; set; }

		public string ContactEmailAddress { get; set; }
	}
}
