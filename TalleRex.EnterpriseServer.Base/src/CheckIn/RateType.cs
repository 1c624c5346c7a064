/*
 * Pay rate kinds 1 to 3; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    public enum RateType
    {
        Hourly = 1,
        Salary = 2,
        All = 3
    }
}
