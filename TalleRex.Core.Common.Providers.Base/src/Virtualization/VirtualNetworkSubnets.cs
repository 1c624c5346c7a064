using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Represents a virtual network within a cloud.
    /// </summary>
    public class VirtualNetworkSubnets
    {
        /// <summary>
        /// Name of VNet.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Array of Subnet - Vlan pairs.
        /// </summary>
        public List<SubnetVlan> Subnets { get; set; }
    }

    /// <summary>
    /// Id and display Name of a port profile. Neither value is required or checked here.
    /// </summary>
    public class PortProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
