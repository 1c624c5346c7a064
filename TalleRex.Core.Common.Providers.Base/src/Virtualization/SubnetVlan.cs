using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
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
