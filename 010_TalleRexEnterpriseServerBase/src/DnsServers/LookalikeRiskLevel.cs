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
        High = 3
    }
}
