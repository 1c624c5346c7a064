using System;
using TalleRex.Providers.Base.PBX;

namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// Proxy of the server agent's Renvedor PBX service (the RenvedorPBX provider, TalleRex.EnterpriseServer.DataBase Migration 4711), which the
    /// enterprise server's RenvedorPbxServerController points at the PBX service of a hosting space. The server agent
    /// (TalleRex.Server) serves no PBX service and no endpoint for it is named, so each call is refused the way WsusProxy refuses
    /// the WSUS calls the agent lacks; the controller's stored tenants, links and Teams parts work without it.
    /// </summary>
    public class RenvedorPbxProxy : TalleRex.CoreEsToServerProxy.Proxy.Base.ServiceProxy
    {
        private static NotSupportedException NoPbxService(string what)
            => new NotSupportedException($"The server agent has no Renvedor PBX service that {what}.");

        public bool TestConnectionWithCredentials(string serverUrl, string apiKey) => throw NoPbxService("tests a PBX connection");

        public RenvedorTenantInfo[] GetTenants() => throw NoPbxService("lists the PBX tenants");

        public RenvedorTenantInfo GetTenant(int renvedorObjectId) => throw NoPbxService("reads a PBX tenant");

        public int CreateTenant(string tenantCode, string tenantName, int extensionStart, int extensionEnd) => throw NoPbxService("creates a PBX tenant");

        public void UpdateTenant(int renvedorObjectId, RenvedorTenantInfo tenant) => throw NoPbxService("updates a PBX tenant");

        public void DeleteTenant(int renvedorObjectId) => throw NoPbxService("deletes a PBX tenant");

        public void PushTeamsCredentials(string tenantCode, string applicationClientId, string clientSecret) => throw NoPbxService("sets a tenant's Teams credentials");

        public void ClearTeamsCredentials(string tenantCode) => throw NoPbxService("clears a tenant's Teams credentials");

        public RenvedorExtensionInfo[] GetExtensions(string tenantCode) => throw NoPbxService("lists a tenant's extensions");

        public void UpdateExtensionName(string tenantCode, int renvedorExtensionId, string name) => throw NoPbxService("renames an extension");

        public void DeleteExtension(string tenantCode, int renvedorExtensionId) => throw NoPbxService("deletes an extension");

        public RenvedorDidInfo[] GetDids(string tenantCode) => throw NoPbxService("lists a tenant's DIDs");

        public RenvedorDidDestination[] GetDidDestinations(string tenantCode, int didId) => throw NoPbxService("lists a DID's destinations");

        public void UpdateDidComment(string tenantCode, int didId, string comment) => throw NoPbxService("sets a DID's comment");
    }

    /// <summary>
    /// A tenant as the Renvedor PBX holds it: its object id, code, name, extension range, state and limits (the fields
    /// RenvedorPbxServerController copies to and from PbxTenant).
    /// </summary>
    public class RenvedorTenantInfo
    {
        public int RenvedorObjectId { get; set; }
        public string TenantCode { get; set; }
        public string TenantName { get; set; }
        public int ExtensionStart { get; set; }
        public int ExtensionEnd { get; set; }
        public bool IsDisabled { get; set; }
        public int MaxExtensions { get; set; }
        public int MaxChannels { get; set; }
        public int MaxInboundChannels { get; set; }
        public int MaxOutboundChannels { get; set; }
        public int MaxAnyChannels { get; set; }
        public int MaxVirtualExtensions { get; set; }
        public int MaxExternalAgents { get; set; }
        public int MaxFaxChannels { get; set; }
        public int MaxIvrs { get; set; }
        public int MaxHunts { get; set; }
        public int MaxConferences { get; set; }
        public int MaxQueues { get; set; }
        public int MaxDisas { get; set; }
        public int MaxVoicemails { get; set; }
        public int MaxCampaigns { get; set; }
        public int MaxDids { get; set; }
        public int MaxMediaFiles { get; set; }
        public int MaxConditions { get; set; }
        public int MaxPagings { get; set; }
        public int MaxFlows { get; set; }
        public int MaxCustoms { get; set; }
        public int MaxFeatures { get; set; }
        public int MaxShortNumbers { get; set; }
        public int MaxCallerIdBlacklist { get; set; }
        public int MaxAgiScripts { get; set; }
        public int MaxConduits { get; set; }
        public int MaxPhonebooks { get; set; }
        public int MaxProvisioning { get; set; }
        public string AlertEmail { get; set; }
        public string Note { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }

    /// <summary>
    /// A DID (inbound number) of a Renvedor tenant.
    /// </summary>
    public class RenvedorDidInfo
    {
        public int DidId { get; set; }
        public string Number { get; set; }
    }

    /// <summary>
    /// Where a DID routes its calls: the destination's type ("EXT" for an extension) and the target's id.
    /// </summary>
    public class RenvedorDidDestination
    {
        public string Type { get; set; }
        public int TargetId { get; set; }
    }
}
