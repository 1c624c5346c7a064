using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// A directory group that may serve as a connector's access group, with why it cannot when it cannot.
    /// </summary>
    public class EntraAccessGroupCandidateInfo
    {
        public string GroupId { get; set; }
        public string DisplayName { get; set; }
        public EntraAccessGroupUnusableReason UnusableReason { get; set; }
    }
}
