using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The outcome of a bulk link.
    /// </summary>
    public class PbxBulkLinkResult
    {
        public int SuccessCount { get; set; }
        public List<PbxBulkLinkFailure> Failures { get; set; } = new List<PbxBulkLinkFailure>();
    }
}
