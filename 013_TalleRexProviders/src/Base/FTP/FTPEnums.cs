// Enums that no folder declares (Members named by their callers); their members are the ones their callers name.
using System;

namespace TalleRex.Providers.Base.FTP
{
    public enum ServerState
    {
    }
}
