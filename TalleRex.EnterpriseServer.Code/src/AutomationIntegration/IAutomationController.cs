/*
 * Contract for automation clients keyed by clientId: fetch by provider, verify a secret, add or
 * update, toggle active state, and check or build redirect URIs.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;

namespace TalleRex.EnterpriseServer.Code.AutomationIntegration
{
    public interface IAutomationController
    {
		Task<AutomationClient> GetAutomationClient(AutomationConnectorProvider providerType);
        Task<bool> VerifyAutomationClient(string clientId, string clientSecret);
        Task<int> AddUpdateAutomationClient(AutomationClient automationClient);
        Task ChangeAutomationClientActiveState(int id, bool isActive);
		Task<bool> ValidateRedirectUri(string clientId, string redirectUri);

        /// <summary>
        /// Takes a state string along with clientId and redirectUri.
        /// </summary>
        Task<string> CreateRedirectUri(string clientId, string redirectUri, string state);
    }
}
