// Attributes that TalleRex.Core.Web's and TalleRex.Server's services put on their classes and methods. SecurityPolicy names the policy guarding a service (read by Security.OnIsPublic); Authenticated marks a
// method of a public service that only authenticated callers may reach (answered 401 otherwise).
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace TalleRex.Core.Web
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class SecurityPolicyAttribute : Attribute
    {
        public SecurityPolicyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AuthenticatedAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            var principal = actionContext.ControllerContext.RequestContext.Principal;
            if (principal == null || !principal.Identity.IsAuthenticated)
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
        }
    }
}
