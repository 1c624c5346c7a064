namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The period data of one employee (CheckInService.GetTimeEntries): the same sources as
    /// <see cref="CheckInPeriodTotal"/> plus the employee's display name and rate type.
    /// </summary>
    public class CheckInPeriod : CheckInPeriodTotal
    {
        public string Employee { get; set; }
        public bool IsEmployeeHourlyRateType { get; set; }
    }
}
