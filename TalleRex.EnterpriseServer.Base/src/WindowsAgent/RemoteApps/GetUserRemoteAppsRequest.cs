/*
 * Request holding two string-to-string dictionaries, one for icons and one for RDP files; both
 * start null.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps
{
    public class GetUserRemoteAppsRequest
    {
        public Dictionary<string, string> IconHashes { get; set; }
        public Dictionary<string, string> RdpHashes { get; set; }
    }
}
