/*
 * Serializable database states; Unknown is the default zero value.
 */
using System;


namespace TalleRex.Providers.Base.Database
{
    [Serializable()]
    public enum DatabaseState
    {
        Unknown,
        Online,
        Suspended
    }
}
