using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The outcome of a bulk link. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxBulkLinkResult
    {
        public int SuccessCount { get; set; }
        public List<PbxBulkLinkFailure> Failures { get; set; } = new List<PbxBulkLinkFailure>();
    }
}
