using System.Linq;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController
    {
        // A plan is reachable when the caller is an administrator, owns it (a peer through its
        // owner) or is among the parents of its owner (UserController.GetUserParents) - the offers export lists only those.
        private bool IsHostingPlanReachable(HostingPlanInfo plan)
        {
            if (plan == null)
            {
                return false;
            }

            if (_securityContext.IsAdministrator)
            {
                return true;
            }

            var user = _securityContext.User;
            var callerId = user.IsPeer ? user.OwnerId : user.UserId;
            return plan.UserId == callerId
                   || (_userController.Value.GetUserParents(plan.UserId) ?? new()).Any(p => p.UserId == callerId);
        }
    }
}
