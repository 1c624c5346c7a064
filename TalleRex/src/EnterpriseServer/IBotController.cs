using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Bot;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Bot lookups. Each lookup takes the caller's apiKey with the email.
    /// </summary>
    public interface IBotController
    {
        /// <summary>
        /// Find user data by email
        /// </summary>
        /// <param name="email"></param>
        /// <param name="apiKey">Api key from config</param>
        /// <returns></returns>
        UserInfoInternal GetUserByEmail(string email, string apiKey);
        
        /// <summary>
        /// Find organization user data by email
        /// </summary>
        /// <param name="email"></param>
        /// <param name="apiKey">Api key from config</param>
        /// <returns></returns>
        ExchangeAccount GetOrganizationUserByEmail(string email, string apiKey);

        /// <summary>
        /// Return (Space/Organization/User) Space/Organizatio ID and user role for user or null if user not found
        /// </summary>
        /// <param name="email"></param>
        /// <param name="apiKey"></param>
        /// <returns></returns>
        BotUserRole GetBotUserRole(string email, string apiKey);

        /// <summary>
        /// Update bot user admin role
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="accountId"></param>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin);
    }
}
