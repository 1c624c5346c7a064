/*
 * Adds package and user IDs and names to a virtual network; each of them may be null.
 */
namespace TalleRex.EnterpriseServer.Base.Virtualization;

#nullable enable

public class VirtualNetworkExtended : VirtualNetwork
{
    public int? PackageId { get; set; }
    public int? UserId { get; set; }
    public string? UserName { get; set; }
    public string? PackageName { get; set; }
}
