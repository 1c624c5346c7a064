/*
 * Grants access to an audit log entry, whose id comes from the action argument marked with
 * AuditLogIdHelperAttribute, in three cases: the caller is in the Administrator role, may access
 * the entry's user, or the entry has a positive package id. The entry is loaded through a database
 * context that is created and disposed per call. Exceptions from reading the id or from the
 * package check are not caught here.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public class AuditLogAccessCheck : IParametersAccess
{
    public bool HasAccess(
        PeerPerm peerPerm,
        ActionExecutingContext context,
        MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory,
        SecurityContext securityContext,
        RoleAccessType accessType)
    {
        if (securityContext.User.IsInRole("Administrator"))
        {
            return true;
        }

        var auditLogId = FetchAuditLogIdParameter(context, methodInfo);
        // An id of 0 is refused before any database query is made.
        if (auditLogId == 0)
        {
            return false;
        }

        using (var db = dbContextFactory.Value.Create())
        {
            var auditLog = db.AuditLog.FirstOrDefault(l => l.Id == auditLogId);
            if (auditLog == null)
            {
                return false;
            }

            if (securityContext.HasAccessToUserId(auditLog.UserId))
            {
                return true;
            }

            // This is reached only when the user check fails. A positive package id then passes
            // once CheckAccessToPackage returns.
            if (auditLog.PackageId > 0)
            {
                securityContext.CheckAccessToPackage(auditLog.PackageId);

                return true;
            }

            return false;
        }
    }

    private static long FetchAuditLogIdParameter(ActionExecutingContext context, MethodInfo methodInfo)
    {
        foreach (var parameterInfo in methodInfo.GetParameters())
        {
            if (parameterInfo.GetCustomAttribute(typeof(AuditLogIdHelperAttribute)) is not null && parameterInfo.Name != null)
            {
                // The boxed argument is unboxed to long?, so a null argument leads to the
                // ArgumentException below.
                var value = (long?)context.ActionArguments[parameterInfo.Name];
                if (value.HasValue)
                {
                    return value.Value;
                }

                throw new ArgumentException($"Parameter '{parameterInfo.Name}' is required but not provided in method '{methodInfo.Name}'.", parameterInfo.Name);
            }
        }

        throw new InvalidOperationException($"Expected attribute '{nameof(AuditLogIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
    }
}
