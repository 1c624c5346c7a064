using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Moq;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Controllers;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// TalleRex.EnterpriseServer's MethodAccessFilter on esPasswordsController.GetMfaSecretKeyByPasswordId, whose [Access] names Passwords
    /// and AlsoRequires ViewPasswordMfaSecretKey and ViewPasswordItems: a peer role lacking one of them is refused.
    /// </summary>
    public class PeerRolesSecurityFilterTests
    {
        private static IActionResult Run(RoleAccessType mfaSecretKey)
        {
            var data = new Mock<IDataProvider>();
            data.Setup(d => d.GetPeerRoleAccess(7, nameof(PeerPerm.Passwords), "")).Returns((int)RoleAccessType.View);
            data.Setup(d => d.GetPeerRoleAccess(7, nameof(PeerPerm.ViewPasswordItems), "")).Returns((int)RoleAccessType.View);
            data.Setup(d => d.GetPeerRoleAccess(7, nameof(PeerPerm.ViewPasswordMfaSecretKey), "")).Returns((int)mfaSecretKey);
            var security = new SecurityContext(new HttpContextAccessor(), data.Object, null, null, null, null);
            security.Initialize(user: new UserInfo { UserId = 40, PeerRoleId = 7, RoleId = (int)UserRole.User, Status = UserStatus.Active });

            var action = new ControllerActionDescriptor { MethodInfo = typeof(esPasswordsController).GetMethod(nameof(esPasswordsController.GetMfaSecretKeyByPasswordId)) };
            var context = new ActionExecutingContext(new ActionContext(new DefaultHttpContext(), new RouteData(), action),
                new List<IFilterMetadata>(), new Dictionary<string, object> { ["id"] = 5 }, null);
            new MethodAccessFilter(security, null).OnActionExecuting(context);
            return context.Result;
        }

        [Fact]
        public void MfaSecretKeyNeedsItsOwnPermissionBesidePasswords()
        {
            var refused = Assert.IsType<JsonResult>(Run(RoleAccessType.DeniedAll));
            Assert.Equal(403, refused.StatusCode);

            Assert.Null(Run(RoleAccessType.View));
        }
    }
}
