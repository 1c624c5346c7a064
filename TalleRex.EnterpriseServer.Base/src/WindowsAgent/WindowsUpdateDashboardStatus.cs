namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum WindowsUpdateDashboardStatus
    {
        /// <summary>
        /// Critical = 0, so a default value reads as the most severe dashboard status.
        /// </summary>
        Critical = 0,
        Exposed,
        Current,
        Unknown,
        // The names WindowsUpdateDashboardRules gives the same states.
        NotCompliant = Critical,
        Compliant = Current
    }
}
