/*
 * Pairs one agent account with an array of organization users.
 */
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.WinAgent
{
	public class AdSyncModel
	{
		public AgentAccount AgentAccount { get; set; }
		public OrganizationUser[] Users { get; set; }
	}
}
