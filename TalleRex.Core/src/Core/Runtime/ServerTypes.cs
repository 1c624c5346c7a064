using System;

namespace TalleRex.Core.Common.Providers.Base.OS
{
    [Flags]
    public enum ServerTypes : short
    {
        Min = 1,
        Max = 256,
        All = Min | 2 | 4 | 8 | 16 | 32 | 64 | 128 | 256,
        None = 0,
        Portal = 1,
        EnterpriseServer = 2,
        Server = 4,
        WebDav = 8,
        Scheduler = 16,
        Combined = 32,
        Tests = 64,
        Installer = 128,
        Other = 256,
        // The server agent's web plumbing (TalleRex.Core.Web) names these: Unknown is a caller not yet known, WCF the folder of the
        // WCF services, DesktopClient the desktop agent, RemoteROK/RemoteSOK the remote server roles whose root must
        // answer with the server info page.
        Unknown = None,
        WCF = 512,
        DesktopClient = 1024,
        RemoteROK = 2048,
        RemoteSOK = 4096
    }
}
