using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// The outcome of a bulk delete.
    /// </summary>
    public class PbxBulkDeleteResult
    {
        public int SuccessCount { get; set; }
        public List<PbxBulkDeleteFailure> Failures { get; set; } = new List<PbxBulkDeleteFailure>();
    }
}
