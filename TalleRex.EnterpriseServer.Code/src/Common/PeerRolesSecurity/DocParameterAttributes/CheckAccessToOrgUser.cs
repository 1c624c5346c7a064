/*
 * Decides whether the caller may act on an Exchange account. Administrators pass at once;
 * otherwise the account's owning user is found and checked against the caller.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System.Linq;
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class CheckAccessToOrgUser : IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        if (securityContext.User.IsInRole("Administrator"))
            return true;
        // The account ID comes from the action parameter marked with OrgUserIdHelperAttribute.
        var accountId = ParametersHelper.FetchParameter<int, OrgUserIdHelperAttribute>(context, methodInfo);
        using var db = dbContextFactory.Value.Create();

        // Follows the account to its item, package and UserID. If no account matches,
        // FirstOrDefault yields 0 and the checks below run against 0.
        var userId = db.ExchangeAccounts
            .Where(x => x.AccountID == accountId)
            .Select(x => x.Item.Package.UserID)
            .FirstOrDefault();

        return securityContext.User.EffectiveUserId == userId || securityContext.HasAccessToUserId(userId);
    }

    #endregion
}
