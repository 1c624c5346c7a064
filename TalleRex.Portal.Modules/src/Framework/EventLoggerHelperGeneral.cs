using System;

namespace TalleRex.Core.Utilities
{
    /// <summary>
    /// The portal's error log: an exception with what was being done, handed to the host's log
    /// (<see cref="TalleRex.Base.Log.Log"/>).
    /// </summary>
    public static class EventLoggerHelperGeneral
    {
        public static void WriteError(Exception exception, string message)
        {
            TalleRex.Base.Log.Log.WriteError(message, exception);
        }
    }
}
