using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    /// <summary>
    /// The documentation access checks read the linked item from the action's marked parameters and refuse a
    /// permission that is not the one of the item's kind before any database lookup (no database runs here).
    /// </summary>
    public class PeerRolesSecurityTests
    {
        // An action as TalleRex.EnterpriseServer's esAccessItemsController declares it: the item id and its kind, marked.
        private static void Action([LinkedItemIdHelper] int linkedItemId, [LinkedItemTypeHelper] int linkedItemTypeInt) { }

        private static bool View(PeerPerm perm, LinkedItemType type)
        {
            var method = typeof(PeerRolesSecurityTests).GetMethod(nameof(Action), BindingFlags.NonPublic | BindingFlags.Static);
            var context = new ActionExecutingContext(new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor()),
                new List<IFilterMetadata>(), new Dictionary<string, object> { ["linkedItemId"] = 12, ["linkedItemTypeInt"] = (int)type }, null);
            return new AccessItemViewAccessCheck().HasAccess(perm, context, method, null, null, RoleAccessType.View);
        }

        [Fact]
        public void AnItemIsOpenedOnlyUnderThePermissionOfItsKind()
        {
            // A password under the notes permission is refused before its owner is looked up.
            Assert.False(View(PeerPerm.DocNotes, LinkedItemType.Password));

            // A kind without a documentation permission is a wiring fault, not a refusal.
            Assert.Throws<ArgumentException>(() => View(PeerPerm.DocNotes, LinkedItemType.Customer));
        }
    }
}
