/*
 * Each HTTP POST action here passes its arguments unchanged to the injected
 * IRenvedorPbxServerController and returns that call's result, or nothing for void methods. The
 * class-level [Authorize] requires an authenticated caller for every action. Each action also
 * carries an Access attribute that pairs a PeerPerm permission with an access type: ListView, Add,
 * Setup or Delete. Every ListView action is also tagged AiExposed, and no Add, Setup or Delete
 * action is. The controller keeps no state of its own beyond the backend reference, and no action
 * depends on another having run first.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.PBX;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.PBX;

using System.Collections.Generic;

using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Providers.Base.PBX;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// WebApi controller for Renvedor PBX operations.
/// Exposes IRenvedorPbxServerController methods as HTTP endpoints
/// at /esRenvedorPbx/MethodName.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esRenvedorPbxController : ControllerBase
{
    /// <summary>
    /// The only dependency: readonly, so the instance that is injected at construction serves every
    /// action of this controller.
    /// </summary>
    private readonly IRenvedorPbxServerController _pbxController;

    /// <summary>
    /// The controller never creates its own backend, so the behaviour of every action rests on
    /// which IRenvedorPbxServerController implementation is passed in here.
    /// </summary>
    public esRenvedorPbxController( IRenvedorPbxServerController pbxController )
    {
        _pbxController = pbxController;
    }

    /// <summary>
    /// This is the only action gated by Package_PBX rather than a tenant permission, and it takes a
    /// serviceId instead of a tagged package id. A caller that omits useExistingApiKey gets false.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Package_PBX, RoleAccessType.Setup )]
    public bool TestRenvedorPbxConnection( int serviceId, string serverUrl, string apiKey, bool useExistingApiKey = false )
    {
        return _pbxController.TestRenvedorPbxConnection( serviceId, serverUrl, apiKey, useExistingApiKey );
    }

    #region Tenant CRUD

    /// <summary>
    /// Lists tenants for the package under ListView access. The package id carries PackageId(Fill:
    /// false), as on every package-scoped action here.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxTenant> GetPbxTenants( [PackageId( Fill: false )] int packageId )
    {
        return _pbxController.GetPbxTenants( packageId );
    }

    /// <summary>
    /// Identical access to the list call, so any caller able to list tenants can also fetch a
    /// single one by tenantId.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public PbxTenant GetPbxTenant( [PackageId( Fill: false )] int packageId, int tenantId )
    {
        return _pbxController.GetPbxTenant( packageId, tenantId );
    }

    /// <summary>
    /// Uses the separate import permission, the same one ImportPbxTenant requires. A caller with
    /// import rights but without tenant-manage rights can list candidates and import them, but
    /// cannot manage tenants.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Import, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxTenant> GetImportablePbxTenants( [PackageId( Fill: false )] int packageId )
    {
        return _pbxController.GetImportablePbxTenants( packageId );
    }

    /// <summary>
    /// Add access is required, and the int returned comes straight from the backend. No ModelState
    /// check happens here, so a tenant that fails to bind still reaches the backend call.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Add )]
    public int AddPbxTenant( [PackageId( Fill: false )] int packageId, PbxTenant tenant )
    {
        return _pbxController.AddPbxTenant( packageId, tenant );
    }

    /// <summary>
    /// Editing a tenant needs Setup access, not Add. This action returns nothing, so any outcome
    /// other than completion can reach the client only as an exception.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public void UpdatePbxTenant( [PackageId( Fill: false )] int packageId, PbxTenant tenant )
    {
        _pbxController.UpdatePbxTenant( packageId, tenant );
    }

    /// <summary>
    /// Needs Delete access, the strongest tier used in this controller for tenants.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Delete )]
    public void DeletePbxTenant( [PackageId( Fill: false )] int packageId, int tenantId )
    {
        _pbxController.DeletePbxTenant( packageId, tenantId );
    }

    /// <summary>
    /// Identifies the tenant by a string tenantCode rather than a numeric id, which matches the
    /// codes offered by GetImportablePbxTenants.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Import, RoleAccessType.Add )]
    public void ImportPbxTenant( [PackageId( Fill: false )] int packageId, string tenantCode )
    {
        _pbxController.ImportPbxTenant( packageId, tenantCode );
    }

    /// <summary>
    /// The nullable excludeTenantId binds as null when the request leaves it out, and it is
    /// forwarded that way without a default being substituted.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxAvailableOrg> GetAvailableOrgsForTenant(
        [PackageId( Fill: false )] int packageId,
        int? excludeTenantId )
    {
        return _pbxController.GetAvailableOrgsForTenant( packageId, excludeTenantId );
    }

    #endregion

    #region Teams Application

    /// <summary>
    /// The read action for a tenant's Teams app needs ListView. All four actions that create, link,
    /// unlink or rotate the app need Setup.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public PbxTeamsAppInfo GetTeamsApp(
        [PackageId( Fill: false )] int packageId,
        int pbxTenantId )
    {
        return _pbxController.GetTeamsApp( packageId, pbxTenantId );
    }

    /// <summary>
    /// Returns the resulting PbxTeamsAppInfo so the caller can show the new app state without a
    /// second GetTeamsApp request.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTeamsAppInfo CreateTeamsApp(
        [PackageId( Fill: false )] int packageId,
        int pbxTenantId )
    {
        return _pbxController.CreateTeamsApp( packageId, pbxTenantId );
    }

    /// <summary>
    /// clientId and clientSecret are ordinary action parameters forwarded as given. This action
    /// applies no check to them before the backend call.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTeamsAppInfo LinkExistingTeamsApp(
        [PackageId( Fill: false )] int packageId,
        int pbxTenantId,
        string clientId,
        string clientSecret )
    {
        return _pbxController.LinkExistingTeamsApp( packageId, pbxTenantId, clientId, clientSecret );
    }

    /// <summary>
    /// Void, unlike the other Teams app mutators. A client that needs the new state has to call
    /// GetTeamsApp afterwards.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public void UnlinkTeamsApp(
        [PackageId( Fill: false )] int packageId,
        int pbxTenantId )
    {
        _pbxController.UnlinkTeamsApp( packageId, pbxTenantId );
    }

    /// <summary>
    /// Returns the app info produced by the backend's rotation, in the same shape as
    /// CreateTeamsApp.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTeamsAppInfo RotateTeamsApp(
        [PackageId( Fill: false )] int packageId,
        int pbxTenantId )
    {
        return _pbxController.RotateTeamsApp( packageId, pbxTenantId );
    }

    #endregion

    #region Extension Assignment – Org Item

    /// <summary>
    /// The org item id is tagged with OrgItemId alongside the package id tag.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public bool IsOrgLinkedToPbxTenant(
        [PackageId( Fill: false )] int packageId,
        [OrgItemId] int orgItemId )
    {
        return _pbxController.IsOrgLinkedToPbxTenant( packageId, orgItemId );
    }

    #endregion

    #region Extension Assignment – User Account

    /// <summary>
    /// Scoped by package and accountId. No org item id is tagged here, unlike the extension-picker
    /// action that follows.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxUserExtension> GetUserExtensions(
        [PackageId( Fill: false )] int packageId,
        int accountId )
    {
        return _pbxController.GetUserExtensions( packageId, accountId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<RenvedorExtensionInfo> GetAvailableExtensionsForUser(
        [PackageId( Fill: false )] int packageId,
        [OrgItemId] int orgItemId )
    {
        return _pbxController.GetAvailableExtensionsForUser( packageId, orgItemId );
    }

    /// <summary>
    /// Only orgItemId carries the OrgItemId tag; accountId and renvedorExtensionId are passed
    /// untagged.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxUserExtension LinkUserExtension(
        [PackageId( Fill: false )] int packageId,
        int accountId,
        [OrgItemId] int orgItemId,
        int renvedorExtensionId )
    {
        return _pbxController.LinkUserExtension( packageId, accountId, orgItemId, renvedorExtensionId );
    }

    /// <summary>
    /// Unlinking takes no org item id at all, so it tags only the package id.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public void UnlinkUserExtension(
        [PackageId( Fill: false )] int packageId,
        int accountId,
        int renvedorExtensionId )
    {
        _pbxController.UnlinkUserExtension( packageId, accountId, renvedorExtensionId );
    }

    #endregion

    #region Extension Assignment – Extension Lists

    /// <summary>
    /// Aggregate counts for the tenant. The list actions below return the individual linked,
    /// unlinked and misconfigured extensions.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public PbxTenantExtensionStats GetTenantExtensionStats(
        [PackageId( Fill: false )] int packageId, int tenantId )
    {
        return _pbxController.GetTenantExtensionStats( packageId, tenantId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxLinkedExtension> GetLinkedExtensions(
        [PackageId( Fill: false )] int packageId, int tenantId )
    {
        return _pbxController.GetLinkedExtensions( packageId, tenantId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxUnlinkedExtension> GetUnlinkedExtensions(
        [PackageId( Fill: false )] int packageId, int tenantId )
    {
        return _pbxController.GetUnlinkedExtensions( packageId, tenantId );
    }

    /// <summary>
    /// The whole requests array goes to the backend in one call, and the result type carries the
    /// outcome of the batch. An empty or null array is forwarded as is.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxBulkLinkResult BulkLinkExtensions(
        [PackageId( Fill: false )] int packageId, int tenantId,
        PbxExtensionLinkRequest[] requests )
    {
        return _pbxController.BulkLinkExtensions( packageId, tenantId, requests );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxUserPicker> GetTenantOrgUsers(
        [PackageId( Fill: false )] int packageId, int tenantId )
    {
        return _pbxController.GetTenantOrgUsers( packageId, tenantId );
    }

    /// <summary>
    /// Read-only like the other list actions, so a caller with ListView can see misconfigurations
    /// but needs Setup or Delete to act on them.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxMisconfiguredExtension> GetMisconfiguredExtensions(
        [PackageId( Fill: false )] int packageId, int tenantId )
    {
        return _pbxController.GetMisconfiguredExtensions( packageId, tenantId );
    }

    /// <summary>
    /// Takes the same arguments as BulkDeleteExtensions, but unlinking needs only Setup while
    /// deleting needs Delete access.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxBulkUnlinkResult BulkUnlinkExtensions(
        [PackageId( Fill: false )] int packageId, int tenantId,
        int[] renvedorExtensionIds )
    {
        return _pbxController.BulkUnlinkExtensions( packageId, tenantId, renvedorExtensionIds );
    }

    /// <summary>
    /// The Delete access type separates this call from BulkUnlinkExtensions, which has an identical
    /// signature.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Delete )]
    public PbxBulkDeleteResult BulkDeleteExtensions(
        [PackageId( Fill: false )] int packageId, int tenantId,
        int[] renvedorExtensionIds )
    {
        return _pbxController.BulkDeleteExtensions( packageId, tenantId, renvedorExtensionIds );
    }

    #endregion

    #region Voice Policies

    /// <summary>
    /// The status object this action returns is also what each voice-policy create or ensure step
    /// below returns. A client can therefore refresh after any single step without another request.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public PbxTenantVoicePoliciesStatus GetTenantVoicePoliciesStatus(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.GetTenantVoicePoliciesStatus( packageId, tenantId );
    }

    /// <summary>
    /// The three list actions feed PbxVoicePolicyPicker entries that a caller can choose from
    /// before passing their identities to LinkExistingVoicePolicies.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxVoicePolicyPicker> ListTenantPstnGateways(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.ListTenantPstnGateways( packageId, tenantId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxVoicePolicyPicker> ListTenantVoiceRoutes(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.ListTenantVoiceRoutes( packageId, tenantId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.ListView )]
    [AiExposed]
    public List<PbxVoicePolicyPicker> ListTenantVoiceRoutingPolicies(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.ListTenantVoiceRoutingPolicies( packageId, tenantId );
    }

    /// <summary>
    /// Creation steps take only the package and tenant ids. Any naming or configuration of the
    /// created object is decided by the backend.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTenantVoicePoliciesStatus CreatePstnGateway(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.CreatePstnGateway( packageId, tenantId );
    }

    /// <summary>
    /// This is the only step named Ensure rather than Create. Like the others, it needs Setup and
    /// returns the refreshed status.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTenantVoicePoliciesStatus EnsurePstnUsage(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.EnsurePstnUsage( packageId, tenantId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTenantVoicePoliciesStatus CreateVoiceRoute(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.CreateVoiceRoute( packageId, tenantId );
    }

    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTenantVoicePoliciesStatus CreateVoiceRoutingPolicy(
        [PackageId( Fill: false )] int packageId,
        int tenantId )
    {
        return _pbxController.CreateVoiceRoutingPolicy( packageId, tenantId );
    }

    /// <summary>
    /// Links existing objects by three identity strings, one each for gateway, route and routing
    /// policy. All three are forwarded together in a single backend call.
    /// </summary>
    [HttpPost]
    [Access( PeerPerm.Packages_PBX_Tenant_Mange, RoleAccessType.Setup )]
    public PbxTenantVoicePoliciesStatus LinkExistingVoicePolicies(
        [PackageId( Fill: false )] int packageId,
        int tenantId,
        string pstnGatewayIdentity,
        string voiceRouteIdentity,
        string voiceRoutingPolicyIdentity )
    {
        return _pbxController.LinkExistingVoicePolicies(
            packageId, tenantId, pstnGatewayIdentity, voiceRouteIdentity, voiceRoutingPolicyIdentity );
    }

    #endregion
}
