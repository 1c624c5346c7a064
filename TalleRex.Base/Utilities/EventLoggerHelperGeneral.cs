namespace TalleRex.Base.Utilities
{
    /// <summary>
    /// The server's general event log: errors and warnings found at start (the enterprise server's
    /// access-attribute check). It hands the entries to the host's log
    /// (<see cref="TalleRex.Base.Log.Log"/>: the logger the host set up, else the trace listeners).
    /// </summary>
    public static class EventLoggerHelperGeneral
    {
        public static void WriteError(string message)
        {
            Log.Log.WriteError(message);
        }

        public static void WriteWarning(string message)
        {
            Log.Log.WriteWarning(message);
        }
    }
}
