/*
 * Holds an array of package IP addresses alongside a separate integer count.
 */
namespace TalleRex.EnterpriseServer.Base.Virtualization;

public class PackageIPAddressesPaged
{
    public PackageIPAddress[] Items { get; set; }
    public int Count { get; set; }
}
