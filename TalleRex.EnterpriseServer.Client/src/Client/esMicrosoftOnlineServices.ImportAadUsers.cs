using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esMicrosoftOnlineServices call of the portal's Azure AD users import, in the form the import control makes it.
    /// </summary>
    public partial class esMicrosoftOnlineServices
    {
        /// <summary>
        /// Queues the import without forcing the imported users to reset their passwords.
        /// </summary>
        public int RunImportAADUsersTask(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
        {
            return RunImportAADUsersTask(itemId, accounts, locationId, serviceLevelId, selectedUser, false);
        }
    }
}
