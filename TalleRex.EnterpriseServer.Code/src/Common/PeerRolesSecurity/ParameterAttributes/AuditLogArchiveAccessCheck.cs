/*
 * Grants access to an archived audit log record, whose string id comes from the action argument
 * marked with AuditLogArchiveIdHelperAttribute. Access goes to callers in the Administrator role,
 * or to callers who pass the access check for the record's user. Records that are missing or have
 * no user are refused.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

public class AuditLogArchiveAccessCheck : IParametersAccess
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

        var auditLogId = FetchAuditLogArchiveIdParameter(context, methodInfo);

        using (var db = dbContextFactory.Value.Create())
        {
            // The string id is compared with RecordID exactly as given, with no parsing or
            // trimming.
            var auditLog = db.AuditLogArchive.FirstOrDefault(l => l.RecordID == auditLogId);

            if (auditLog == null)
            {
                return false;
            }

            // A recorded user leads to CheckAccessToUserId and then true, so success depends on
            // that call returning. For non-administrators, a record without a user always yields
            // false.
            if (auditLog.UserID != null)
            {
                securityContext.CheckAccessToUserId(auditLog.UserID.Value);
                return true;
            }

            return false;
        }
    }

    private static string FetchAuditLogArchiveIdParameter(ActionExecutingContext context, MethodInfo methodInfo)
    {
        foreach (var parameterInfo in methodInfo.GetParameters())
        {
            if (parameterInfo.GetCustomAttribute(typeof(AuditLogArchiveIdHelperAttribute)) is not null && parameterInfo.Name != null)
            {
                var value = (string)context.ActionArguments[parameterInfo.Name];
                // Null and empty strings both count as missing and raise the ArgumentException.
                if (!String.IsNullOrEmpty(value))
                {
                    return value;
                }

                throw new ArgumentException($"Parameter '{parameterInfo.Name}' is required but not provided in method '{methodInfo.Name}'.", parameterInfo.Name);
            }
        }

        throw new InvalidOperationException($"Expected attribute '{nameof(AuditLogIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
    }
}
