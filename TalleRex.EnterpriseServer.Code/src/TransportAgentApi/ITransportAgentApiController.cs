/*
 * Extends IController with a single call that takes an HttpContext and returns an array of Sbr
 * addresses.
 */
using TalleRex.EnterpriseServer.Base.Common;
using Microsoft.AspNetCore.Http;

namespace TalleRex.EnterpriseServer.Code.TransportAgentApi;

public interface ITransportAgentApiController : IController
{
	string[] GetSbrAddresses(HttpContext context);
}
