/*
 * Access periods in hours, e.g. Week 168 = 7 × 24; Forever is -1.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Access
{
    public enum DocAccessPeriodEnum
    {
        Hours1 = 1,
        Hours12 = 12,
        Hours24 = 24,
        Week = 168,
        Month = 720,
        Forever = -1
    }
}
