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
        Paused
    }
}
