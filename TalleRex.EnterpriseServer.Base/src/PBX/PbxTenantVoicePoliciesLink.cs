namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The Teams Direct Routing identities stored for a PBX tenant (TalleRex.EnterpriseServer.DataBase Migration 4748's PbxTenantVoicePolicies row);
    /// a null identity means the tenant uses the default one.
    /// </summary>
    public class PbxTenantVoicePoliciesLink
    {
        public int PbxTenantId { get; set; }
        public string PstnGatewayIdentity { get; set; }
        public string VoiceRouteIdentity { get; set; }
        public string VoiceRoutingPolicyIdentity { get; set; }
    }
}
