/*
 * Declares PBX management scoped to a package. It covers tenant create, read, update, delete and
 * import, and a connection test. It links organisations, Teams apps and user extensions to
 * tenants, runs bulk extension operations, and sets up tenant voice policies: PSTN gateway, PSTN
 * usage, voice route and routing policy.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.PBX;

namespace TalleRex.EnterpriseServer.Code.PBX;

/// <summary>
/// Every member but TestRenvedorPbxConnection takes packageId first, and tenant-scoped members take
/// the tenant id next. The connection test is keyed by serviceId instead.
/// </summary>
public interface IRenvedorPbxServerController
{
    List<PbxTenant> GetPbxTenants(int packageId);
    PbxTenant GetPbxTenant(int packageId, int tenantId);
    /// <summary>
    /// Lists tenants that can be imported, and ImportPbxTenant then takes one of them by its string
    /// tenant code rather than a numeric id.
    /// </summary>
    List<PbxTenant> GetImportablePbxTenants(int packageId);
    int AddPbxTenant(int packageId, PbxTenant tenant);
    void UpdatePbxTenant(int packageId, PbxTenant tenant);
    void DeletePbxTenant(int packageId, int tenantId);
    void ImportPbxTenant(int packageId, string tenantCode);
    /// <summary>
    /// Passing useExistingApiKey as true lets a test reuse a stored key; it defaults to false, so
    /// the apiKey argument is used.
    /// </summary>
    bool TestRenvedorPbxConnection(int serviceId, string serverUrl, string apiKey, bool useExistingApiKey = false);
    /// <summary>
    /// excludeTenantId is nullable, so a call can leave out no tenant, or one tenant such as the
    /// one being edited.
    /// </summary>
    List<PbxAvailableOrg> GetAvailableOrgsForTenant(int packageId, int? excludeTenantId);
    /// <summary>
    /// The Teams app members name the tenant pbxTenantId, but it takes the same place after
    /// packageId as tenantId elsewhere.
    /// </summary>
    PbxTeamsAppInfo GetTeamsApp(int packageId, int pbxTenantId);
    PbxTeamsAppInfo CreateTeamsApp(int packageId, int pbxTenantId);
    /// <summary>
    /// Links an app by the client id and secret given here, where CreateTeamsApp and RotateTeamsApp
    /// take only the tenant.
    /// </summary>
    PbxTeamsAppInfo LinkExistingTeamsApp(int packageId, int pbxTenantId, string clientId, string clientSecret);
    void UnlinkTeamsApp(int packageId, int pbxTenantId);
    PbxTeamsAppInfo RotateTeamsApp(int packageId, int pbxTenantId);
    bool IsOrgLinkedToPbxTenant(int packageId, int orgItemId);
    List<PbxUserExtension> GetUserExtensions(int packageId, int accountId);
    List<RenvedorExtensionInfo> GetAvailableExtensionsForUser(int packageId, int orgItemId);
    /// <summary>
    /// Linking needs the organisation item id as well as the account and extension, while unlinking
    /// needs only the account and extension.
    /// </summary>
    PbxUserExtension LinkUserExtension(int packageId, int accountId, int orgItemId, int renvedorExtensionId);
    void UnlinkUserExtension(int packageId, int accountId, int renvedorExtensionId);
    PbxTenantExtensionStats GetTenantExtensionStats(int packageId, int tenantId);
    List<PbxLinkedExtension> GetLinkedExtensions(int packageId, int tenantId);
    List<PbxUnlinkedExtension> GetUnlinkedExtensions(int packageId, int tenantId);
    /// <summary>
    /// The bulk members take arrays and return their own result types, not void.
    /// </summary>
    PbxBulkLinkResult BulkLinkExtensions(int packageId, int tenantId, PbxExtensionLinkRequest[] requests);
    List<PbxUserPicker> GetTenantOrgUsers(int packageId, int tenantId);
    PbxBulkUnlinkResult BulkUnlinkExtensions(int packageId, int tenantId, int[] renvedorExtensionIds);
    PbxBulkDeleteResult BulkDeleteExtensions(int packageId, int tenantId, int[] renvedorExtensionIds);
    List<PbxMisconfiguredExtension> GetMisconfiguredExtensions(int packageId, int tenantId);
    PbxTenantVoicePoliciesStatus GetTenantVoicePoliciesStatus(int packageId, int tenantId);
    List<PbxVoicePolicyPicker> ListTenantPstnGateways(int packageId, int tenantId);
    List<PbxVoicePolicyPicker> ListTenantVoiceRoutes(int packageId, int tenantId);
    List<PbxVoicePolicyPicker> ListTenantVoiceRoutingPolicies(int packageId, int tenantId);
    /// <summary>
    /// Each voice-policy step returns a PbxTenantVoicePoliciesStatus, the same type
    /// GetTenantVoicePoliciesStatus returns.
    /// </summary>
    PbxTenantVoicePoliciesStatus CreatePstnGateway(int packageId, int tenantId);
    PbxTenantVoicePoliciesStatus EnsurePstnUsage(int packageId, int tenantId);
    PbxTenantVoicePoliciesStatus CreateVoiceRoute(int packageId, int tenantId);
    PbxTenantVoicePoliciesStatus CreateVoiceRoutingPolicy(int packageId, int tenantId);
    /// <summary>
    /// Names existing objects by identity string for gateway, route and routing policy at once; no
    /// PSTN usage argument is taken.
    /// </summary>
    PbxTenantVoicePoliciesStatus LinkExistingVoicePolicies(int packageId, int tenantId, string pstnGatewayIdentity, string voiceRouteIdentity, string voiceRoutingPolicyIdentity);
}
