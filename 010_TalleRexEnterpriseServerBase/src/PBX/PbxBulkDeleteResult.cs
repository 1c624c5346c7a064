using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The outcome of a bulk delete. Written from its callers (015's RenvedorPbxServerController, 023's esRenvedorPbx).
    /// </summary>
    public class PbxBulkDeleteResult
    {
        public int SuccessCount { get; set; }
        public List<PbxBulkDeleteFailure> Failures { get; set; } = new List<PbxBulkDeleteFailure>();
    }
}
