using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The outcome of a bulk unlink. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxBulkUnlinkResult
    {
        public int SuccessCount { get; set; }
        public List<PbxBulkUnlinkFailure> Failures { get; set; } = new List<PbxBulkUnlinkFailure>();
    }
}
