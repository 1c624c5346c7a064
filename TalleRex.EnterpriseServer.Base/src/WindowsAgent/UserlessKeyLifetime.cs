/*
 * Userless key lifetime choices, from TwoDays 0 (the default) to Year 4.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum UserlessKeyLifetime
    {
        TwoDays = 0,
        Week = 1,
        Month = 2,
        HalfYear = 3,
        Year = 4
    }
}
