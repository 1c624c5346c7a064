using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The form in which the portal's two-factor screen saves the account: its privileged-access group membership is
    /// not part of that update (withPamGroups false).
    /// </summary>
    public partial class esUsers : ServiceProxy
    {
        public int UpdateUserAsync(UserInfo user)
        {
            return UpdateUserAsync(user, false);
        }
    }
}
