using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The outcome of a bulk unlink.
    /// </summary>
    public class PbxBulkUnlinkResult
    {
        public int SuccessCount { get; set; }
        public List<PbxBulkUnlinkFailure> Failures { get; set; } = new List<PbxBulkUnlinkFailure>();
    }
}
