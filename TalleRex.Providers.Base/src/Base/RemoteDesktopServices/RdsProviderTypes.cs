using System;
using System.Collections.Generic;

// The data that the server agent's "RemoteDesktopServices" service (TalleRex.Providers.WebServices) and its controller (TalleRex.Server)
// pass between the enterprise server (TalleRex.EnterpriseServer.Code's IRemoteDesktopServicesController, TalleRex.CoreEsToServerProxy's proxy) and the RDS provider;
// TalleRex.EnterpriseServer.Code's RemoteDesktopServicesHelpers and TalleRex.Portal.Modules's RDS session tables read and set it.
namespace TalleRex.Providers.Base.RemoteDesktopServices
{
    /// <summary>
    /// A user session on a session host (HostServer), identified there by UnifiedSessionId.
    /// </summary>
    [Serializable]
    public class RdsUserSession
    {
        public string UserName { get; set; }
        public string HostServer { get; set; }
        public string UnifiedSessionId { get; set; }
        public string SessionState { get; set; }
        public bool IsVip { get; set; }
    }

    /// <summary>
    /// The policy settings applied to a collection's servers (ApplyGPO); one entry a policy, in list order.
    /// </summary>
    [Serializable]
    public class RdsServerSettings
    {
        public List<RdsServerSetting> Settings { get; set; } = new List<RdsServerSetting>();
    }

    [Serializable]
    public class RdsServerSetting
    {
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
        public bool ApplyUsers { get; set; }
        public bool ApplyAdministrators { get; set; }
    }

    [Serializable]
    public class RemoteApplication
    {
    }

    [Serializable]
    public class StartMenuApp
    {
    }

    [Serializable]
    public class RdsServerInfo
    {
    }

    [Serializable]
    public class RdsMessageRecipient
    {
    }

    [Serializable]
    public class ImportedRdsCollection
    {
    }
}
