/*
 * Time entry direction: check-in 0 by default, check-out 1.
 */
namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    public enum TimeEntryType
    {
        CheckIn = 0,
        CheckOut = 1
    }
}
