/*
 * Carries one page of Agent records together with paging counters.
 */
namespace TalleRex.Core.Common.Providers.Base.Belnetia
{
	public class AgentsList
	{
		public int TotalAvailable { get; set; }
		public int PageNr { get; set; }
		public int PageSize { get; set; }
		public Agent[] Agents { get; set; }
	}
}
