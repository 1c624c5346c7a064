/*
 * Serializable application pool states; Unknown is the default zero value.
 */
using System;


namespace TalleRex.Providers.Base.Common
{
    [Serializable()]
    public enum AppPoolState
    {
        Unknown,
        Starting,
        Started,
        Stopping,
        Stopped,
        Recycle
    }
}
