using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Core.Server.Client
{
    /// <summary>
    /// Proxy of the server agent's WSUS service, which the enterprise server's WsusController
    /// points at each service of the Wsus resource group. The server agent (TalleRex.Server) serves no WSUS
    /// service and no endpoint for it is named, so the sync is refused the way the other
    /// proxies' callers refuse calls the agent lacks.
    /// </summary>
    public class WsusProxy : TalleRex.CoreEsToServerProxy.Proxy.Base.ServiceProxy
    {
        public WsusAutopilotSyncResult SyncAutopilotComputerGroups(WsusAutopilotComputerGroups groups)
        {
            if (groups == null) throw new ArgumentNullException(nameof(groups));

            throw new NotSupportedException("The server agent has no WSUS service that syncs computer groups.");
        }
    }

    /// <summary>
    /// What a WSUS sync sends: one entry per organization of the service's spaces.
    /// </summary>
    public class WsusAutopilotComputerGroups
    {
        public WsusAutopilotOrg[] Orgs { get; set; }
    }

    /// <summary>
    /// An organization's WSUS computer group and, per device settings row, its sub-groups.
    /// </summary>
    public class WsusAutopilotOrg
    {
        public string Name { get; set; }

        public WsusAutopilotOrgSetting[] Settings { get; set; }
    }

    /// <summary>
    /// One computer group: its name, what the devices in it get installed, the OS groups that go
    /// to the feature-update group, and the names of the computers that belong in it.
    /// </summary>
    public class WsusAutopilotOrgSetting
    {
        public string Name { get; set; }

        public bool InstallAcrobat { get; set; }

        public bool InstallPurviewInfoProtection { get; set; }

        public WsusOsGroup[] OsForFeatureUpdateGroup { get; set; }

        public string[] Computers { get; set; }
    }

    /// <summary>
    /// The WSUS server's answer to a sync: the Purview Information Protection address it serves
    /// (empty when none) and the log of what it did.
    /// </summary>
    public class WsusAutopilotSyncResult
    {
        public string PurviewInfoProtectionUrl { get; set; }

        public ExternalLog Log { get; set; }
    }
}
