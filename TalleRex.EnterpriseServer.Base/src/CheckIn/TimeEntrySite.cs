/*
 * Where time was worked: on site 0 by default, remote 1, travel 2.
 */
namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    public enum TimeEntrySite
    {
        OnSite = 0,
        Remote = 1,
        Travel = 2
    }
}
