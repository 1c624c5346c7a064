/*
 * Handles certificate access by reading the action argument marked with DocIdHelperAttribute as an
 * int id. It passes that id to the documentation helper as a certificate item and returns the
 * helper's answer unchanged.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    /// <summary>
    /// Delegates certificate access to the documentation helper. The peer permission passed in is
    /// not checked here.
    /// </summary>
    public class CertificateAccessCheck : IParametersAccess
    {
        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            int id = ParametersHelper.FetchParameter<int, DocIdHelperAttribute>(context, methodInfo);

            // All certificate rules sit in the shared helper, so this class adds no owner, role or
            // administrator checks of its own.
            return DocumentationAccessHelper.HasAccess(securityContext, LinkedItemType.Certificate, id);
        }
    }
}
