namespace TalleRex.EnterpriseServer.Base.DnsServers
{
    /// <summary>
    /// Numbers rise with risk, so levels can be compared by value.
    /// </summary>
    public enum LookalikeRiskLevel
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        // The names the look-alike check gives the levels it reports.
        Caution = Low,
        Warning = Medium,
        Critical = High
    }
}
