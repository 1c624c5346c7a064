/*
 * Declares a lookup that returns SBR address strings for an ASP.NET Core HTTP request context.
 */
using Microsoft.AspNetCore.Http;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer.Code.TransportAgentApi
{
    public interface ITransportAgentApiController : IController
    {
        string[] GetSbrAddresses(HttpContext context);
    }
}
