using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Represents a network adapter abstraction.
    /// </summary>
    [AutoDataContract]
    public class NetworkAdapter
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
        /// index of I/O
        /// </summary>
        public string ifIndex { get; set; }

        /// <summary>
        /// Adapter status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Adapter description
        /// </summary>
        public string Description { get; set; }
    }
}
