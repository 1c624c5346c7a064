namespace TalleRex.EnterpriseServer.Base.Tasks
{
    /// <summary>
    /// Numbered from Run = 1, with no zero value. The pause steps run in order from PauseStart to
    /// Pausing to Paused.
    /// </summary>
    public enum BackgroundTaskStatus
    {
        Run = 1,
        Abort,
        Starting,
        Stopping,
        Interrupted,
        PauseStart,
        Pausing,
        Paused,

        // The other names the code uses. Running names the same status
        // as Run; the rest get their own values, in alphabetical order.
        Running = Run,
        Executing = 9,
        Faulted = 10,
        Finalizing = 11,
        InProgress = 12,
        Pending = 13,
        Processing = 14,
        Resuming = 15,
        Waiting = 16,
        WaitingToExecute = 17
    }
}
