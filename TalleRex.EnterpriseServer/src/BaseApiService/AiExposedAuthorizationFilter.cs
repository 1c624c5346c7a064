/*
 * Limits requests that carry the "AiApiKeyAuthentication" identity to controller actions marked
 * with AiExposedAttribute, on the action method or on its controller class. Requests with any
 * other authentication type pass through untouched. For AI-key requests that fail the check, Deny
 * sets a JSON 403 result, and ASP.NET Core then short-circuits the pipeline before the action
 * runs.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Common;
using Newtonsoft.Json;
using StatusCodes = Microsoft.AspNetCore.Http.StatusCodes;

namespace TalleRex.EnterpriseServer.BaseApiService
{
    /// <summary>
    /// Only [AiExposed] endpoints may be consumed with an AI (MCP) API key.
    /// All other endpoints reject the request.
    /// </summary>
    public class AiExposedAuthorizationFilter : IAsyncAuthorizationFilter
    {
        public Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            // This is an exact, case-sensitive match. A null identity also counts as a mismatch,
            // so the request is left to the normal authorization.
            if (context.HttpContext.User.Identity?.AuthenticationType != "AiApiKeyAuthentication")
                return Task.CompletedTask;

            // Endpoints that are not controller actions have no MethodInfo to inspect, so AI-key
            // callers are denied instead of being let through.
            if (context.ActionDescriptor is not ControllerActionDescriptor descriptor)
            {
                Deny(context, "AI channel cannot access non-controller endpoints");
                return Task.CompletedTask;
            }

            // With inherit: true, the attribute is also found on base classes and overridden base
            // methods. Either level being marked is enough.
            var isAiExposed = descriptor.MethodInfo.GetCustomAttribute<AiExposedAttribute>(true) != null
                              || descriptor.ControllerTypeInfo.GetCustomAttribute<AiExposedAttribute>(true) != null;

            if (!isAiExposed)
            {
                Deny(context, $"Endpoint '{descriptor.ControllerName}.{descriptor.ActionName}' is not exposed to AI clients");
            }

            return Task.CompletedTask;
        }

        private static void Deny(AuthorizationFilterContext context, string message)
        {
            // The exception is only built to fill the body: its first error text becomes Message
            // and the whole object is serialized into ExceptionMessage.
            var ex = Base.Common.BusinessErrorCodes.Exception(-57, message);

            context.Result = new JsonResult(new FailedApiResponse
            {
                Message = ex.Errors[0].Message,
                ExceptionMessage = JsonConvert.SerializeObject(ex),
                ExceptionType = ex.GetType().FullName
            })
            {
                StatusCode = StatusCodes.Status403Forbidden
            };
        }
    }
}
