using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// A Teams voice object (PSTN gateway, usage, route or routing policy) compared with what the tenant expects.
    /// </summary>
    public class PbxVoicePolicyCheck
    {
        public string ExpectedIdentity { get; set; }
        public string ActualIdentity { get; set; }
        public PbxVoicePolicyStatus Status { get; set; }
        public bool IsLinked { get; set; }
        public List<string> Issues { get; set; } = new List<string>();
        public List<PbxVoicePolicyDetail> Details { get; set; } = new List<PbxVoicePolicyDetail>();
    }
}
