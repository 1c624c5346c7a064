using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Snapshot VM.
    /// </summary>
    [AutoDataContract]
    public class VirtualMachineSnapshot
    {
        /// <summary>
        /// Snapshot (or VHDX) ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Checkpoint ID.
        /// </summary>
        public string CheckPointId { get; set; }

        /// <summary>
        /// Snapshot name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the virtual machine.
        /// </summary>
        public string VMName { get; set; }

        /// <summary>
        /// ID of the parent snapshot.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// When snapshot was created.
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Whether this is the current snapshot.
        /// </summary>
        public bool IsCurrent { get; set; }
    }
}
