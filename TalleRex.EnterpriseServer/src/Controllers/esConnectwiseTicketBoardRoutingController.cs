/*
 * Exposes ConnectWise ticket board routing settings over HTTP POST: one action reads the routing
 * policy and three add, update or delete single routing rules. Each action passes the caller's
 * user id, plus the rule or rule id, to the injected routing service and returns its result. The
 * controller keeps no state beyond that service.
 */
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.TicketBoardRouting;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
	/// <summary>
	/// Routes follow "[controller]/[action]", so each method name is its URL segment, and an
	/// authenticated caller is required.
	/// </summary>
	[Authorize]
	[Route("[controller]/[action]")]
	public class esConnectwiseTicketBoardRoutingController : ControllerBase
	{
		private readonly IConnectwiseTicketBoardRoutingController _connectwiseTicketBoardRoutingController;

		public esConnectwiseTicketBoardRoutingController(
			IConnectwiseTicketBoardRoutingController connectwiseTicketBoardRoutingController)
		{
			_connectwiseTicketBoardRoutingController = connectwiseTicketBoardRoutingController;
		}

		/// <summary>
		/// Reading asks for the ComanderAdmin access level, while the edits below ask for
		/// ComanderUpdate or ComanderDelete.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Connectwise_Main, RoleAccessType.ComanderAdmin)]
		[AiExposed]
		public async Task<TicketBoardRoutingPolicy> GetBoardRoutingSettings([UserId] int userId)
		{
			return await _connectwiseTicketBoardRoutingController.GetBoardRoutingSettings(userId);
		}

		[HttpPost]
		[Access(PeerPerm.Connectwise_Main, RoleAccessType.ComanderUpdate)]
		public async Task AddRule([UserId] int userId, [FromBody] RoutingRule rule)
		{
			await _connectwiseTicketBoardRoutingController.AddRule(userId, rule);
		}

		[HttpPost]
		[Access(PeerPerm.Connectwise_Main, RoleAccessType.ComanderUpdate)]
		public async Task UpdateRule([UserId] int userId, [FromBody] RoutingRule rule)
		{
			await _connectwiseTicketBoardRoutingController.UpdateRule(userId, rule);
		}

		/// <summary>
		/// ruleId has no FromBody attribute, so it is bound from the request rather than the body,
		/// unlike the rule-taking actions.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Connectwise_Main, RoleAccessType.ComanderDelete)]
		public async Task DeleteRule([UserId] int userId, int ruleId)
		{
			await _connectwiseTicketBoardRoutingController.DeleteRule(userId, ruleId);
		}
	}
}
