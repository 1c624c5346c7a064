/*
 * Marks action methods whose only method-level check is that a user is present, together with a
 * justification text. The derived attributes only fix that text and change nothing else.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

[AttributeUsage(AttributeTargets.Method)]
public class UnrestrictedAccessAttribute(string justification) : AccessBaseAttribute
{
    public string Justification { get; } = justification;

    /// <summary>
    /// Passes a null Justification.
    /// </summary>
    [Obsolete("Use constructor with explanation why this method is unrestricted")]
    public UnrestrictedAccessAttribute() : this(null)
    {
    }

    public override bool CheckAccess(
        SecurityContext securityContext,
        ActionExecutingContext context,
        MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory)
    {
        // Returns true for any non-null user, with no permission check. A null security context
        // yields false through the null-conditional access instead of an exception.
        return securityContext?.User != null;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class UnrestrictedAccessForCurrentUserAttribute() : UnrestrictedAccessAttribute("Current User");

[AttributeUsage(AttributeTargets.Method)]
public sealed class UnrestrictedAccessSecuredByOrgItemIdAttribute() : UnrestrictedAccessAttribute("Secured by OrgItemId attribute");

[AttributeUsage(AttributeTargets.Method)]
public sealed class UnrestrictedAccessSecuredByUserIdAttribute() : UnrestrictedAccessAttribute("Secured by UserId attribute");


[AttributeUsage(AttributeTargets.Method)]
public sealed class UnrestrictedAccessSecuredByUserIdWithPermAttribute() : UnrestrictedAccessAttribute("Secured by UserIdWithPerm attribute");
