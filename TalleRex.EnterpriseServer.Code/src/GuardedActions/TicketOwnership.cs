/*
 * Decides whether a ticket belongs to an organization by comparing their company identifiers,
 * trimmed and ignoring case.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.TicketEmail;

namespace TalleRex.EnterpriseServer.Code.GuardedActions;

public static class TicketOwnership
{
	public static bool Belongs(ITicketEmailSource source, int itemId, int ticketId)
	{
		string target = source.GetOrganizationCompanyIdentifier(itemId);
		if (string.IsNullOrWhiteSpace(target))
		{
			return false;
		}
		// Blocks on the async lookup; a null ticket identifier never matches.
		return string.Equals(Task.Run(() => source.GetTicketCompanyIdentifierAsync(ticketId)).GetAwaiter().GetResult()?.Trim(), target.Trim(), global::System.StringComparison.OrdinalIgnoreCase);
	}
}
