/*
 * Exposes Azure role assignments, role definitions and an item's Office 365 users as a JSON Web
 * API over the enterprise server services. Every action creates a new proxy and configures it
 * before its first call. Any exception is caught and returned as a JSON object holding only an
 * Error message, not as an HTTP error status.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.Azure
{
    [Authorize]
    public class AzureSubscriptionAuthorizationController : ApiController {
        [HttpPost]
        public IHttpActionResult GetAzureUserRoleAssignments(int itemId) {
            try {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                return JsonResultData<AzureUserRoleAssignment[]>.Build(service.GetAzureUserRoleAssignments(itemId), Request);
            } catch (Exception exception) {
                return JsonResultData<object>.Build(new { Error = exception.Message }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult AssignAzureRoleToUser(int itemId, string upn, string roleName) {
            try {

                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // The change is followed by a re-read through GetAzureUserRoleAssignments, so the
                // client gets the updated assignment list in the same response. That method
                // catches its own failures, so a failed re-read still comes back as an Error
                // object.
                service.AssignAzureRoleToUser(itemId, upn, null, roleName);
                return GetAzureUserRoleAssignments(itemId);
            } catch (Exception exception) {
                return JsonResultData<object>.Build(new { Error = exception.Message }, Request);
            }
        }

        [HttpPost]
        public IHttpActionResult RemoteRoleAssignment(int itemId, string upn, string roleName) {
            try {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // This mirrors AssignAzureRoleToUser with the same arguments in the same
                // positions: it deletes the role, then returns the freshly read assignment list.
                service.DeleteAzureRoleFromUser(itemId, upn, null, roleName);
                return GetAzureUserRoleAssignments(itemId);
            } catch (Exception exception) {
                return JsonResultData<object>.Build(new { Error = exception.Message }, Request);
            }
        }

        [HttpGet]
        public IHttpActionResult GetAzureRoleDefinitions(int itemId) {
            try {
                var service = new esMicrosoftOnlineServices();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                return JsonResultData<AzureRoleDefinition[]>.Build(service.GetAzureRoleDefinitions(itemId), Request);
            } catch (Exception exception) {
                return JsonResultData<object>.Build(new { Error = exception.Message }, Request);
            }
        }

        [HttpGet]
        public IHttpActionResult GetAzureUsers(int itemId) {
            try {
                var service = new esOrganizations();
                PortalUtils.ConfigureEnterpriseServerProxy(service);
                // The window starts at row 0 and spans int.MaxValue rows, so all of the item's
                // users come back in one page. The IsO365Account filter is then applied here in
                // memory, not by the service.
                var usersResult = service.GetOrganizationUsersPaged(itemId, null, null, null, 0, int.MaxValue, -1, 0, null, "");
                var azureUsers = usersResult.PageUsers.Where(user => user.IsO365Account).ToArray();
                return JsonResultData<Providers.Base.HostedSolution.OrganizationUser[]>.Build(azureUsers, Request);
            } catch (Exception exception) {
                return JsonResultData<object>.Build(new { Error = exception.Message }, Request);
            }
        }
    }
}
