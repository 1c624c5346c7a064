/*
 * Package status, valued 1 to 4 with New last; the default zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.Packages
{
    public enum PackageStatus
    {
        Active = 1,
        Suspended = 2,
        Cancelled = 3,
        New = 4
    }
}
