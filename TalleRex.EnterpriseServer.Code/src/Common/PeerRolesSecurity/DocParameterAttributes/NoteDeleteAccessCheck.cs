/*
 * Allows deleting a note only when DocumentationAccessHelper grants the caller access to it. The
 * note ID comes from the DocIdHelper-marked parameter. The permission, access type and database
 * factory arguments take no part.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;

// ReSharper disable once CheckNamespace

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

public class NoteDeleteAccessCheck : IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        var itemId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);
        // No administrator shortcut is taken here, so the helper alone decides.
        return DocumentationAccessHelper.HasAccess(securityContext, LinkedItemType.Note, itemId);
    }

    #endregion
}
