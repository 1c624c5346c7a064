using System;

namespace TalleRex.Providers.Base.FTP
{
    public enum ServerState
    {
    }
}
