/*
 * Result list of remote apps, created empty so it is never null unless reassigned.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps
{
    public class UserRemoteAppsResult
    {
        public List<UserRemoteApp> Apps { get; set; } = new List<UserRemoteApp>();
    }
}
