using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.PBX;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // RenvedorPbxServerController's store: the PBX tables of TalleRex.EnterpriseServer.DataBase (Migrations 4711, 4712, 4735, 4737, 4748), which no
    // procedure reads or writes.
    public partial interface IDataProvider
    {
        /// <summary>The package's PBX tenants with the organization each is linked to (OrgItemId; null when none).</summary>
        List<PbxTenant> GetPbxTenantsFromDb(int packageId);

        /// <summary>The tenant when it belongs to the package, else null.</summary>
        PbxTenant GetPbxTenantFromDb(int packageId, int tenantId);

        /// <summary>The codes of every tenant stored for the service, whatever its package.</summary>
        List<string> GetPbxTenantCodesByServiceId(int serviceId);

        /// <summary>Stores the tenant (code, name, extension range, Renvedor object id); returns its new id.</summary>
        int InsertPbxTenant(int packageId, int serviceId, PbxTenant tenant);

        void UpdatePbxTenantInDb(int tenantId, PbxTenant tenant);

        void DeletePbxTenantFromDb(int tenantId);

        /// <summary>Links the tenant to the organization, replacing its link; a null organization removes the link.</summary>
        void UpsertPbxOrgLink(int tenantId, int? orgItemId);

        /// <summary>The organizations linked to the package's tenants, leaving out the excluded tenant's.</summary>
        List<int> GetLinkedPbxOrgItemIds(int packageId, int? excludeTenantId);

        /// <summary>The Teams app linked to the tenant, else null.</summary>
        PbxTeamsAppInfo GetPbxTenantTeamsApp(int pbxTenantId);

        void UpsertPbxTenantTeamsApp(int pbxTenantId, string azureTenantId, string applicationClientId, string displayName, global::System.DateTime? secretExpirationUtc);

        /// <summary>Removes the tenant's Teams app link; returns the removed app's ids, or null when there was none.</summary>
        (string AzureTenantId, string ApplicationClientId)? DeletePbxTenantTeamsApp(int pbxTenantId);

        List<PbxUserExtension> GetUserExtensionsForAccount(int accountId);

        List<PbxUserExtension> GetUserExtensionsForTenant(int pbxTenantId);

        void InsertPbxUserExtension(int pbxTenantId, int accountId, int renvedorExtensionId);

        void DeletePbxUserExtension(int pbxTenantId, int accountId, int renvedorExtensionId);

        /// <summary>The tenant's stored Direct Routing identities, else null.</summary>
        PbxTenantVoicePoliciesLink GetPbxTenantVoicePolicies(int pbxTenantId);

        /// <summary>Stores the three identities (null: the default one) for the tenant.</summary>
        void UpsertPbxTenantVoicePolicies(int pbxTenantId, string pstnGatewayIdentity, string voiceRouteIdentity, string voiceRoutingPolicyIdentity);
    }
}
