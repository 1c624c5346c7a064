/*
 * Allows viewing a note only when DocumentationAccessHelper grants the caller access to that note.
 * The note ID comes from the DocIdHelper-marked parameter. The permission, access type and
 * database factory arguments take no part.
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

public class NoteViewAccessCheck : IParametersAccess
{
    #region IParametersAccess members

    public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
    {
        var noteId = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);
        return DocumentationAccessHelper.HasAccess(securityContext, LinkedItemType.Note, noteId);
    }

    #endregion
}
