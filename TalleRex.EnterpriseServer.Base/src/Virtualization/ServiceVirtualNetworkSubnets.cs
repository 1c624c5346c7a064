/*
 * Extends the provider-level subnet type with the integer ID of a service.
 */
using TalleRex.Providers.Base.Virtualization;

namespace TalleRex.EnterpriseServer.Base.Virtualization;

public class ServiceVirtualNetworkSubnets : VirtualNetworkSubnets
{
    public int ServiceId { get; set; }
}
