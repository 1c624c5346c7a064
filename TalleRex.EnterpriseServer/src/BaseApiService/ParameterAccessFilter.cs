/*
 * Before each controller action, checks every argument whose parameter carries one of nine
 * parameter-access attributes. It replies with a 403 JSON failure at the first argument that is
 * missing or fails its check. Each attribute judges the argument value against the security
 * context and returns the reason that goes into the error message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Providers.Base.Common;
using Newtonsoft.Json;
using System.Reflection;


namespace TalleRex.EnterpriseServer.BaseApiService
{
    public class ParameterAccessFilter : IActionFilter
    {
        private SecurityContext _securityContext;
        private readonly List<Type> _attributeTypes;

        public ParameterAccessFilter(SecurityContext securityContext)
        {
            _securityContext = securityContext;
            // Only these types are looked up, so a parameter attribute of any other type is
            // ignored here, even one that implements IParameterAccessAttribute.
            _attributeTypes =
            [
                typeof(UserIdAttribute),
                typeof(UserIdWithPermAttribute),
                typeof(PackageIdAttribute),
                typeof(OrgItemIdAttribute),
                typeof(ServiceItemIdAttribute),
                typeof(ExchangeAccountIdAttribute),
                typeof(DeviceIdAttribute),
                typeof(DeviceGuidAttribute),
                typeof(GroupNameAttribute)
            ];
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            MethodInfo methodInfo = ((ControllerActionDescriptor)context.ActionDescriptor).MethodInfo;
            ParameterInfo[] parameters = methodInfo.GetParameters();
            foreach (ParameterInfo parameter in parameters)
            {
                // A parameter may carry several of these attributes. They are checked in list
                // order and all must pass.
                foreach (Type attributeType in _attributeTypes)
                {
                    IParameterAccessAttribute attribute = parameter.GetCustomAttribute(attributeType) as IParameterAccessAttribute;
                    if (attribute != null)
                    {
                        string message;
                        bool found = TryGetParamValue(context, parameter, out var value);
                        // An attributed parameter with no bound argument is denied, not skipped.
                        if (!found)
                        {
                            message = $"no value was supplied for it";
                        }
                        else
                        {
                            if (attribute.CheckAccess(value, _securityContext, out message))
                            {
                                // A pass moves on to the next attribute type. Only a failure falls
                                // through to the denial below.
                                continue;
                            }
                        }
                        // The message names the user id, the action, the parameter name and value,
                        // and the check's reason. Setting context.Result stops the action, and the
                        // return ends the filter at the first failure.
                        BusinessErrorException exception = BusinessErrorCodes.Exception(BusinessErrorCodes.AccessDenied, $"User ({_securityContext.User.UserId}) is not authorized to perform operation {methodInfo.Name} ({parameter.Name}: {value}): {message}");
                        context.Result = new JsonResult(new FailedApiResponse
                        {
                            Message = exception.Errors[0].Message,
                            ExceptionMessage = JsonConvert.SerializeObject(exception),
                            ExceptionType = exception.GetType().FullName
                        })
                        {
                            StatusCode = 403
                        };
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the argument up in ActionArguments by parameter name. Returns false, with value
        /// left null, when the name is missing or no argument was bound.
        /// </summary>
        private static bool TryGetParamValue(ActionExecutingContext context, ParameterInfo parameter, out object value)
        {
            value = null;
            return parameter != null && parameter.Name != null && context.ActionArguments.TryGetValue(parameter.Name, out value);
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }
    }
}
