/*
 * Runs before each controller action and decides, from access attributes on the action method,
 * whether the action may run or the caller gets a 403 JSON failure instead. Every
 * AnyRoleAccessAttribute must pass, but one passing AccessAttribute is enough. When none passes,
 * the collected denials are reduced to one, and that denial selects both the business error code
 * (ResolveCode) and the message (BuildMessage) that Deny writes.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.Common;
using Newtonsoft.Json;
using System.Reflection;


namespace TalleRex.EnterpriseServer.BaseApiService
{
    public class MethodAccessFilter : IActionFilter
    {
        private readonly SecurityContext _securityContext;
        private readonly Defer<IDbContextFactory> _dbContextFactory;

        public MethodAccessFilter(SecurityContext securityContext, Defer<IDbContextFactory> dbContextFactory)
        {
            _securityContext = securityContext;
            _dbContextFactory = dbContextFactory;
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            MethodInfo mi = ((ControllerActionDescriptor)context.ActionDescriptor).MethodInfo;

            // Each AnyRoleAccessAttribute is a hard requirement. The first one that returns false
            // or throws denies the request, so later attributes and the AccessAttribute checks
            // never run.
            foreach (AnyRoleAccessAttribute any in mi.GetCustomAttributes<AnyRoleAccessAttribute>())
            {
                bool r;
                try
                {
                    r = any.CheckAccess(_securityContext, context, mi, _dbContextFactory);
                }
                catch (Exception)
                {
                    // A throwing check counts as a refusal instead of letting the exception leave
                    // the filter.
                    r = false;
                }
                if (!r)
                {
                    Deny(context, BusinessErrorCodes.AccessDenied, $"You don't have access to the item requested by '{mi.Name}' endpoint.");
                    return;
                }
            }

            List<AccessAttribute> attr = mi.GetCustomAttributes<AccessAttribute>().ToList();
            if (attr.Count == 0) return;

            // Holds only the message of the last check that threw.
            string resException = string.Empty;
            List<AccessAttribute> success = [];
            List<AccessDenial> denials = [];
            AccessDenial denial;
            // The AccessAttribute checks are alternatives, and every one is evaluated. For
            // example, if one attribute reports NotOnChanel and another succeeds, no result is set
            // and the action runs.
            foreach (AccessAttribute ac in attr)
            {
                try
                {
                    if (ac.CheckAccess(_securityContext, context, mi, _dbContextFactory, out denial))
                        success.Add(ac);
                    else
                        denials.Add(denial);
                }
                catch (Exception e)
                {
                    resException = e.Message;
                    // An exception is recorded as a DenyPredicate denial with a zero account code.
                    denials.Add(new AccessDenial(AccessDenialReason.DenyPredicate, 0));
                }
            }

            if (success.Count == 0)
            {
                // The reported denial is the one whose Reason sorts lowest in the enum. NoPerms is
                // used when no denial was recorded.
                AccessDenial strongest = denials.Count == 0
                    ? new AccessDenial(AccessDenialReason.NoPerms, 0)
                    : denials.OrderBy(d => d.Reason).First();

                // The exception text goes into the message only when there is a user who is an
                // administrator. Other callers get the generic message.
                Deny(context, ResolveCode(strongest), BuildMessage(strongest, attr, mi,
                    _securityContext.User != null && _securityContext.IsAdministrator ? resException : string.Empty));
            }
        }

        /// <summary>
        /// For AccountInvalid, the error code is the account's own code carried in the denial. Any
        /// unlisted reason, such as NoPerms, becomes AccessDeniedNoPerms.
        /// </summary>
        private static int ResolveCode(AccessDenial denial) => denial.Reason switch
        {
            AccessDenialReason.AccountInvalid => denial.AccountErrorCode,
            AccessDenialReason.NotOnChanel => BusinessErrorCodes.AccessDeniedNoChannel,
            AccessDenialReason.WrongAccountType => BusinessErrorCodes.AccessDeniedWrongAccountType,
            AccessDenialReason.DenyPredicate => BusinessErrorCodes.AccessDenied,
            _ => BusinessErrorCodes.AccessDeniedNoPerms
        };

        /// <summary>
        /// The fallback message joins the required peer permissions of every attribute, not only
        /// the one that failed.
        /// </summary>
        private static string BuildMessage(AccessDenial denial, List<AccessAttribute> attr, MemberInfo mi, string error) => denial.Reason switch
        {
            AccessDenialReason.AccountInvalid => $"The account cannot be used: {BusinessErrorCodes.GetName(denial.AccountErrorCode)}.",
            AccessDenialReason.NotOnChanel => $"Endpoint '{mi.Name}' is not available through this access channel.",
            AccessDenialReason.WrongAccountType => $"Your account type is not sufficient for '{mi.Name}' endpoint.",
            AccessDenialReason.DenyPredicate => string.IsNullOrEmpty(error)
                ? $"You don't have access to the item requested by '{mi.Name}' endpoint."
                : $"Access error on '{mi.Name}' endpoint. Details: {error}",
            _ => $"You don't have '{string.Join(' ', attr.Select(x => x.DescribeRequiredPeerPerms()))}' peer role permission of '{mi.Name}' endpoint."
        };

        /// <summary>
        /// Setting context.Result stops the action from running. The body carries the first error's
        /// message and the whole exception serialized with Newtonsoft.Json.
        /// </summary>
        private static void Deny(ActionExecutingContext context, int code, string message)
        {
            BusinessErrorException exception = BusinessErrorCodes.Exception(code, message);
            context.Result = new JsonResult(new FailedApiResponse
            {
                Message = exception.Errors[0].Message,
                ExceptionMessage = JsonConvert.SerializeObject(exception),
                ExceptionType = exception.GetType().FullName
            })
            {
                StatusCode = 403
            };
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }
    }
}
