namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// A lower number means a higher priority, from Highest = 1 to Lowest = 5.
    /// </summary>
    public enum SchedulePriority
    {
        Highest = 1,
        AboveNormal,
        Normal,
        BelowNormal,
        Lowest,
        // The names TalleRex.EnterpriseServer.Code's WindowsAgentController (.16, .28) gives the priorities just below and above Normal.
        Low = BelowNormal,
        High = AboveNormal
    }
}
