using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.PBX
{
    /// <summary>
    /// An extension with the problems found on it.
    /// </summary>
    public class PbxMisconfiguredExtension
    {
        public int RenvedorExtensionId { get; set; }
        public string ExtensionNumber { get; set; }
        public string ExtensionName { get; set; }
        public bool IsTeamsAuth { get; set; }
        public string OutboundNumber { get; set; }
        public string AuthenticationCallerId { get; set; }
        public string ExternalCallerId { get; set; }
        public string LinkedDisplayName { get; set; }
        public List<PbxMisconfigurationIssue> Issues { get; set; }
    }
}
