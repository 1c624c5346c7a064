using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Represents dynamic memory setting of VM.
    /// </summary>
    [AutoDataContract]
    [Persistent]
    public class DynamicMemory
    {
        /// <summary>
        /// Whether it's on or off.
        /// </summary>
        [Persistent]
        public bool Enabled { get; set; }

        /// <summary>
        /// Minimum memory size in MB.
        /// </summary>
        [Persistent]
        public int Minimum { get; set; }

        /// <summary>
        /// Maximum memory size in MB.
        /// </summary>
        [Persistent]
        public int Maximum { get; set; }

        /// <summary>
        /// Current buffer percentage.
        /// </summary>
        [Persistent]
        public int Buffer { get; set; }

        /// <summary>
        /// Current set priority.
        /// </summary>
        [Persistent]
        public int Priority { get; set; }
    }
}
