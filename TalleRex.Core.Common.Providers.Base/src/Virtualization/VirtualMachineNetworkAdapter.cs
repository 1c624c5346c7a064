using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Represents a network adapter abstraction.
    /// </summary>
    [AutoDataContract]
    public class VirtualMachineNetworkAdapter
    {
        /// <summary>
        /// User-visible name of NIC. Can be assigned.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// MAC address of NIC.
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Name of the switch.
        /// </summary>
        public string SwitchName { get; set; }
    }
}
