/*
 * Exposes the setup of automation clients per connector provider, together with the redirect-URI
 * checks used in their callback flow, as POST actions. Each action forwards to the injected
 * IAutomationController and returns its result unchanged. Client management requires PeerAccess
 * with Update rights, while the two redirect-URI actions are marked for anonymous or unrestricted
 * access.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.AutomationIntegration;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers;

[ApiController]
[Authorize]
[RouteAttribute("[controller]/[action]")]
public class esAutomationIntegrationController(IAutomationController automationController): ControllerBase
{
    private readonly IAutomationController _automationController = automationController;

    #region Automation
    /// <summary>
    /// The result is nullable, so callers must handle a provider that has no configured client.
    /// </summary>
    [Access(PeerPerm.PeerAccess, RoleAccessType.Update)]
    [HttpPost]
    public async Task<AutomationClient?> GetAutomationClient(AutomationConnectorProvider providerType)
    {
        return await _automationController.GetAutomationClient(providerType);
    }
    [Access(PeerPerm.PeerAccess, RoleAccessType.Update)]
    [HttpPost]
    public async Task<int> AddUpdateAutomationClient(AutomationClient automationClient)
    {
        return await _automationController.AddUpdateAutomationClient(automationClient);
    }
    [Access(PeerPerm.PeerAccess, RoleAccessType.Update)]
    [HttpPost]
    public async Task ChangeAutomationClientActiveState(int id, bool isActive)
    {
        await _automationController.ChangeAutomationClientActiveState(id, isActive);
    }

    /// <summary>
    /// AllowAnonymous overrides the class-level Authorize attribute, so this check can be called
    /// without authentication.
    /// </summary>
    [AllowAnonymous]
    [AnonymousAccess]
    [HttpPost]
    public async Task<bool> ValidateRedirectUri(string clientId, string redirectUri)
    {
        return await _automationController.ValidateRedirectUri(clientId, redirectUri);
    }
    /// <summary>
    /// Without AllowAnonymous, the class-level Authorize attribute still requires an authenticated
    /// caller here, even though the action is marked UnrestrictedAccess.
    /// </summary>
    [UnrestrictedAccess("Used for Callback")]
    [HttpPost]
    public async Task<string> CreateRedirectUri(string clientId, string redirectUri, string state)
    {
        return await _automationController.CreateRedirectUri(clientId, redirectUri, state);
    }
    #endregion
}
