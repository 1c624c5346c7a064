using System.Collections.Generic;

namespace TalleRex.Providers.Base.Virtualization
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
    /// Represents a relation between subnet and VLAN.
    /// </summary>
    public class SubnetVlan
    {
        /// <summary>
        /// Subnet address.
        /// </summary>
        public string Subnet { get; set; }

        /// <summary>
        /// Virtual LAN ID.
        /// </summary>
        public int Vlan { get; set; }

        /// <summary>
        /// Returns the string representation of the pairing subnet - VLAN.
        /// </summary>
        /// <returns>The string representation of the subnet and vlan.</returns>
        public override string ToString()
        {
            return $"{Subnet} - {Vlan}";
        }
    }
}
