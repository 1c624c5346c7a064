/*
 * Declares per-user ticket board routing calls: reading the TicketBoardRoutingPolicy, and adding,
 * updating or deleting a RoutingRule, where a delete needs only the rule id.
 */
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.TicketBoardRouting;

public interface IConnectwiseTicketBoardRoutingController
{
	Task<TicketBoardRoutingPolicy> GetBoardRoutingSettings(int userId);

	Task AddRule(int userId, RoutingRule rule);

	Task UpdateRule(int userId, RoutingRule rule);

	Task DeleteRule(int userId, int ruleId);
}
