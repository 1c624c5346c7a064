namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The Teams direct-routing state of a tenant's organization, one check per voice object.
    /// </summary>
    public class PbxTenantVoicePoliciesStatus
    {
        public bool TenantHasOrg { get; set; }
        public bool Reachable { get; set; }
        public string ErrorMessage { get; set; }
        public PbxVoicePolicyCheck PstnGateway { get; set; }
        public PbxVoicePolicyCheck PstnUsage { get; set; }
        public PbxVoicePolicyCheck VoiceRoute { get; set; }
        public PbxVoicePolicyCheck VoiceRoutingPolicy { get; set; }
    }
}
