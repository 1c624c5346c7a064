/*
 * Exposes organization user-request and lookup operations to automation integrations as
 * authenticated HTTP POST actions, each forwarding to the injected IOrganizationController and
 * returning its result unchanged. The three user-request actions create, update or disable a
 * pending user request and return a Result<int>. The lookup actions supply id/label pairs for
 * organizations, per-organization items, countries and states, so a caller typically resolves an
 * organization first and then passes its id to the per-organization lookups.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// The route template gives each action its own URL from the class and method names, e.g.
/// GetOrgDomainsLookup is reached at esAutomationIntegrationActions/GetOrgDomainsLookup; renaming a
/// method changes its URL.
/// </summary>
[ApiController]
[Authorize]
[RouteAttribute("[controller]/[action]")]
[ApiExplorerSettings(GroupName = "automation")]
public class esAutomationIntegrationActionsController(IOrganizationController organizationController): ControllerBase
{
    private readonly IOrganizationController _organizationController = organizationController;
    /// <summary>
    /// Reads the "clientId" claim of the current user; it yields an empty string, never null, both
    /// when the user is not authenticated and when the claim is absent.
    /// </summary>
    public string ClientId => User.Identity?.IsAuthenticated == true ? User.FindFirst("clientId")?.Value ?? string.Empty : string.Empty;
    #region Organizations

    /// <summary>
    /// Creating a request is tagged with RoleAccessType.MainActions, while the update and disable
    /// actions below use RoleAccessType.Update.
    /// </summary>
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.MainActions)]
    [HttpPost]
    public async Task<Result<int>> AddCreateUserRequest(CreateActiveUserRequestData data)
    {
        return await _organizationController.AddCreateUserRequestAsync(data);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Update)]
    [HttpPost]
    public async Task<Result<int>> AddUpdateUserRequest(UpdateActiveUserRequestData data)
    {
        return await _organizationController.AddUpdateUserRequestAsync(data);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Update)]
    [HttpPost]
    public async Task<Result<int>> AddDisableUserRequest(DisableActiveUserRequestData data)
    {
        return await _organizationController.AddDisableUserRequestAsync(data);
    }
    /// <summary>
    /// Unlike the lookups below it, this one takes no organization id, so it is the entry point for
    /// finding the ids they expect; it uses POST like all read actions here.
    /// </summary>
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetOrganizationsLookup()
    {
        return _organizationController.GetOrganizationsLookup();
    }
    /// <summary>
    /// Each lookup with an orgId parameter returns items for that one organization only, and the
    /// parameter carries the OrgItemId attribute.
    /// </summary>
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetLocationsLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetLocationsLookup(orgId);
    }

    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetServiceLevelsLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetServiceLevelsLookup(orgId);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetDisclaimersLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetDisclaimersLookup(orgId);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetEmailSignaturesLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetEmailSignaturesLookup(orgId);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetDeviceProfilesLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetDeviceProfilesLookup(orgId);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<int>> GetOrgUsersLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetOrgUsersLookup(orgId);
    }
    /// <summary>
    /// Domains and quoted offers are keyed by strings rather than ints, so callers must not assume
    /// numeric keys across all lookups.
    /// </summary>
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<string>> GetOrgDomainsLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetOrgDomainsLookup(orgId);
    }
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public IEnumerable<LookupItem<string>> GetQuotedOffersLookup([OrgItemId] int orgId)
    {
        return _organizationController.GetQuotedOffersLookup(orgId);
    }
    /// <summary>
    /// Countries and states are not tied to an organization and are fetched asynchronously, unlike
    /// the organization lookups above.
    /// </summary>
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public async Task<IEnumerable<LookupItem<int>>> GetCountriesLookup()
    {

        return await _organizationController.GetCountriesLookup();
    }
    /// <summary>
    /// States are filtered by the country id from GetCountriesLookup; this parameter has no
    /// OrgItemId attribute, since it is not an organization id.
    /// </summary>
    [Access(PeerPerm.AutomationIntegration, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]
    public async Task<IEnumerable<LookupItem<string>>> GetStatesLookup(int countryId)
    {
        return await _organizationController.GetStatesLookup(countryId);
    }

    #endregion


}
