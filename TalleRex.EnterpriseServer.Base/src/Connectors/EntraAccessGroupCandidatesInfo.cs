/*
 * The Entra access groups that can be offered, with an availability state and a message; the group
 * list starts empty rather than null.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    public class EntraAccessGroupCandidatesInfo
    {
        public EntraAccessGroupAvailability Availability { get; set; }
        public string Message { get; set; } = string.Empty;
        public List<EntraAccessGroupCandidateInfo> Groups { get; set; }
            = new List<EntraAccessGroupCandidateInfo>();
    }
}
