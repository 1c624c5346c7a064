/*
 * Decides whether a security context may call a method by reading the method's Access attributes
 * through reflection. A method with no such attributes is open to any caller.
 */
#nullable disable
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Security;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity
{
    /// <summary>
    /// Evaluates whether a user has access to an endpoint based on [Access] attributes on methods.
    /// Pure domain logic with no dependency on ActionExecutingContext or HTTP context.
    /// </summary>
    public static class EndpointAccessEvaluator
    {
        public static bool MayUse(SecurityContext securityContext, MethodInfo method)
        {
            ArgumentNullException.ThrowIfNull(securityContext);
            ArgumentNullException.ThrowIfNull(method);

            var attributes = method.GetCustomAttributes<AccessAttribute>().ToList();
            if (attributes.Count == 0)
                return true;

            // The attributes are alternatives, so the first one that grants access ends the check.
            // Adding an attribute can only widen access.
            return attributes.Any(a => MayUse(securityContext, a));
        }

        public static bool MayUse(SecurityContext securityContext, AccessAttribute attribute)
        {
            ArgumentNullException.ThrowIfNull(securityContext);
            ArgumentNullException.ThrowIfNull(attribute);

            // WebDav permissions go through the channel check, and all other permissions go
            // through the attribute's own peer-permission test. Even when this passes, demo
            // accounts and disallowed account types are refused afterwards.
            bool authorized = attribute.Perm == PeerPerm.WebDav
                ? securityContext.HasWebDavChannelAccess(attribute.Perm, attribute.AccessType)
                : attribute.HasRequiredPeerPerms(securityContext);
            if (!authorized)
                return false;

            if (securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
                return false;

            return attribute.AllowsAccountType(securityContext.AccountType);
        }
    }
}
