/*
 * Carries a ticket identifier and its last-updated value, both kept as strings.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;

public class TicketLastUpdate
{
	public string Id { get; set; }
	public string LastUpdated { get; set; }
}
