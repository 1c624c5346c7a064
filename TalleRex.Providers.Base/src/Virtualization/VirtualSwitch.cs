namespace TalleRex.Providers.Virtualization
{
    /// <summary>
    /// Represents a virtual switch.
    /// </summary>
    [AutoDataContract]
    public class VirtualSwitch : ServiceProviderItem
    {
        /// <summary>
        /// ID, if any.
        /// </summary>
        [Persistent]
        public string SwitchId { get; set; }

        /// <summary>
        /// Switch type - external, internal or private.
        /// </summary>
        public string SwitchType { get; set; }

        /// <summary>
        /// Computer name of scvmm server.
        /// </summary>
        public string Server { get; set; }

    }
}
