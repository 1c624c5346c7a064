/*
 * Exposes email-security operations as authorized HTTP POST actions, and each one hands its work
 * to the injected IEmailSecurityController. The actions that write or delete routes first call
 * SecurityContext.CheckAccount, raising the demand to admin when the target id is zero. They then
 * use IsForeignRoute to refuse routes that belong to a user the caller cannot reach. Reads of a
 * single route reuse that ownership test, and package-level reads pass their ids straight through.
 * Permissions for each action are declared in PeerRolesSecurity attributes on the methods and on
 * their parameters.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The [controller] token takes the class name without its "Controller" suffix, so actions
    /// answer at paths such as esEmailSecurity/SetEmailSecurityRoute.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esEmailSecurityController : ControllerBase
    {
        /// <summary>
        /// All real email-security work runs through this dependency; this class only adds account
        /// and ownership gates in front of it.
        /// </summary>
        private readonly IEmailSecurityController _emailSecurityController;
        /// <summary>
        /// Supplies both the account-state check and the per-user access test used by
        /// IsForeignRoute.
        /// </summary>
        private readonly SecurityContext _securityContext;

        public esEmailSecurityController(IEmailSecurityController emailSecurityController, SecurityContext securityContext)
        {
            _emailSecurityController = emailSecurityController;
            _securityContext = securityContext;
        }

        #region Email Security Services
        /// <summary>
        /// useExistingPassword defaults to false and is forwarded unchanged along with the other
        /// connection values.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SERVICES_ADMIN_VIEW, RoleAccessType.Plan)]
        public bool TestConnection(int serviceId, string schema, string url, string user, string password, bool useExistingPassword = false)
            => _emailSecurityController.TestConnection(serviceId, schema, url, user, password, useExistingPassword);
        #endregion

        #region Email Security Routes
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_EDIT, RoleAccessType.Plan)]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.Plan)]
        public int SetEmailSecurityRoute(
            [PeerRolesSecurity.ParameterAttributes.UserId]
            EmailSecurityRoute emailSecurityRoute)
        {
            // DemandAccount is combined as flags: ID 0 with UserId 0 gives IsActive|IsAdmin, while
            // ID 0 with UserId 5 or ID 12 demands only IsActive.
            var demand = Base.Security.DemandAccount.IsActive;
            if (emailSecurityRoute.ID == 0 && emailSecurityRoute.UserId == 0)
                demand |= Base.Security.DemandAccount.IsAdmin;
            // A negative result is returned as the method's int, so callers get an error code in
            // place of a route id.
            var ret = _securityContext.CheckAccount(demand);
            if (ret < 0)
                return ret;
            // The ownership test runs only after the account check passes, so an inactive caller
            // never triggers the route lookup.
            if (IsForeignRoute(emailSecurityRoute.ID))
                return -107;
            return _emailSecurityController.SetEmailSecurityRoute(emailSecurityRoute);
        }

        /// <summary>
        /// True only when id is positive, a stored route exists, it carries a nonzero UserId, and
        /// the caller lacks access to that user. A missing route or one with UserId 0 yields false,
        /// leaving that case to the downstream call.
        /// </summary>
        private bool IsForeignRoute(int id)
        {
            if (id <= 0) return false;
            var existing = _emailSecurityController.GetEmailSecurityRouteInternal(id);
            return existing != null && existing.UserId != 0 && !_securityContext.HasAccessToUserId(existing.UserId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_EDIT, RoleAccessType.Manage)]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.Manage)]
        public TalleRex.Providers.Base.EmailSecurity.EmailSecurityResult DeleteEmailSecurityRoute(int id)
        {
            // Same demand rule as SetEmailSecurityRoute, but keyed only on id because no route
            // object is supplied.
            var demand = Base.Security.DemandAccount.IsActive;
            if (id == 0)
                demand |= Base.Security.DemandAccount.IsAdmin;
            var ret = _securityContext.CheckAccount(demand);
            // The int error code is carried as the message text of an Error result, since this
            // method returns a result object rather than an int.
            if (ret < 0)
                return new Providers.Base.EmailSecurity.EmailSecurityResult(Providers.Base.EmailSecurity.EmailSecurityStatus.Error, ret.ToString());
            if (IsForeignRoute(id))
                return new Providers.Base.EmailSecurity.EmailSecurityResult(Providers.Base.EmailSecurity.EmailSecurityStatus.Error, (-107).ToString());
            return _emailSecurityController.DeleteEmailSecurityRoute(id);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_EDIT, RoleAccessType.BelongIndirect)]
        public Providers.Base.EmailSecurity.EmailSecurityResult CheckUseEmailSecurityRoute(int id)
        {
            // No CheckAccount call here; the only gate added in this class is the ownership test.
            if (IsForeignRoute(id))
                return new Providers.Base.EmailSecurity.EmailSecurityResult(Providers.Base.EmailSecurity.EmailSecurityStatus.Error, (-107).ToString());
            return _emailSecurityController.CheckUseEmailSecurityRoute(id);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_EDIT, RoleAccessType.BelongIndirect)]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        public EmailSecurityRoute GetEmailSecurityRoute(int id)
        {
            // A foreign route yields null instead of an error code.
            if (IsForeignRoute(id)) return null;
            return _emailSecurityController.GetEmailSecurityRoute(id);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        public List<EmailSecurityRoute> GetEmailSecurityRoutes(
            [PeerRolesSecurity.ParameterAttributes.UserId]
            int UserID)
        {
            // The second argument is always true from this action.
            return _emailSecurityController.GetEmailSecurityRoutes(UserID, true);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        public Providers.Base.EmailSecurity.EmailSecurityResult GetAuthticket([PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId,
            Providers.Base.EmailSecurity.EmailSecurityUserRole role, string id)
        {
            return _emailSecurityController.GetAuthticket(packageId, role, id);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        public List<EmailSecurityRoute> GetEmailSecurityRoutesByPackageId([PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId)
        {
            return _emailSecurityController.GetEmailSecurityRoutesByPackageId(packageId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_EDIT, RoleAccessType.BelongIndirect)]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        public string[] GetEmailSecurityMxHosts([PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId)
        {
            var records = _emailSecurityController.GetEmailSecurityServiceMXRecord(packageId);
            // A null record set produces an empty array, so callers never receive null from this
            // action.
            return records?.Items.ToArray() ?? new string[0];
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        [PeerRolesSecurity.Access(PeerPerm.RP_EMAIL_SECURITY_DELIVERED_REPORT, RoleAccessType.BelongIndirect)]
        public int GetEmailSecurityQuotaUsedValue([PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId)
        {
            return _emailSecurityController.GetEmailSecurityQuotaUsedValue(packageId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EM_SECURITY_MAIL_USE, RoleAccessType.BelongIndirect)]
        public int GetDailyJournalEmailQuotaUsedValue([PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId)
        {
            // An empty string array is always passed as the second argument.
            return _emailSecurityController.GetDailyJournalEmailQuotaUsedValue(packageId, new string[] { });
        }

        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Secured by the organization, the package and the mailbox belonging to the organization; only whether it is enabled is returned")]
        public bool MailboxEmailSecurityEnabled(
            [PeerRolesSecurity.ParameterAttributes.OrgItemId]
        int itemId, [PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId, string emailAddress)
        {
            // Forwards itemId, packageId and emailAddress unchanged and returns only the boolean.
            return _emailSecurityController.MailboxEmailSecurityEnabled(itemId, packageId, emailAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Secured by the organization, the package and the mailbox belonging to the organization; only whether it is enabled is returned")]
        public bool MailboxDailyJournalEmailEnabled(
            [PeerRolesSecurity.ParameterAttributes.OrgItemId]
            int itemId, [PeerRolesSecurity.ParameterAttributes.PackageId(false)] int packageId, string emailAddress)
        {
            // Same pass-through shape as MailboxEmailSecurityEnabled, but asks about daily journal
            // email instead.
            return _emailSecurityController.MailboxDailyJournalEmailEnabled(itemId, packageId, emailAddress);
        }
        #endregion
    }
}
