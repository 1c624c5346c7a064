/*
 * Exposes three reseller policy flags as authenticated POST actions, each returning a boolean read
 * directly from the injected policy controller. The actions carry the unrestricted-access
 * attribute instead of a peer-role permission.
 */
using TalleRex.Base.MvcWebApi.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Controllers
{
    [Authorize]
    [Route("[controller]/[action]")]
    public class esResellerPolicyController : ControllerBase
    {
        /// <summary>
        /// Set once by the constructor and used by every action. The controller holds no other
        /// state.
        /// </summary>
        private IResellerPolicyController agy;

        public esResellerPolicyController(IResellerPolicyController resellerPolicyController)
        {
            agy = resellerPolicyController;
        }
        [AiExposed]
        [HttpPost]
        [Code.Common.PeerRolesSecurity.UnrestrictedAccess("No sensitive data")]
        public bool GetIsAllowResellerToEditTemplates()
        {
            return agy.GetIsAllowResellerToEditTemplates();
        }
        [AiExposed]
        [HttpPost]
        [Code.Common.PeerRolesSecurity.UnrestrictedAccess("No sensitive data")]
        public bool GetIsAllowResellerToCreateCustomPlans()
        {
            return agy.GetIsAllowResellerToCreateCustomPlans();
        }
        [AiExposed]
        [HttpPost]
        [Code.Common.PeerRolesSecurity.UnrestrictedAccess("No sensitive data")]
        public bool GetIsAllowCustomerCreation()
        {
            return agy.GetIsAllowCustomerCreation();
        }
    }
}
