/*
 * Add-on status, valued like PackageStatus: Active 1, Suspended 2, Cancelled 3, New 4.
 */
namespace TalleRex.EnterpriseServer.Base.Packages
{
    public enum PackageAddonStatusEnum
    {
        Active = 1,
        Suspended = 2,
        Cancelled = 3,
        New = 4,
    }
}
