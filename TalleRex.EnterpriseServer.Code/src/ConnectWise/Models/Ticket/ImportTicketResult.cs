/*
 * Returns the imported tickets, starting from an empty list, plus a RetryRequired flag.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket
{
	public class ImportTicketResult
	{
		public bool RetryRequired { get; set; }
		public ICollection<TicketIndex> Tickets { get; set; } = new List<TicketIndex>();
	}

}
