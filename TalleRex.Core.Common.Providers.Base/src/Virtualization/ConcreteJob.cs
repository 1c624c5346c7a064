using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Represents a storage job.
    /// </summary>
    [AutoDataContract]
    public class ConcreteJob
    {
        /// <summary>
        /// ID of job.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// State of job.
        /// </summary>
        public ConcreteJobState JobState { get; set; }
        /// <summary>
        /// Whether could be cancelled.
        /// </summary>
        public bool Cancellable { get; set; }

        /// <summary>
        /// Title of job.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Description string.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Elapsed time.
        /// </summary>
        public DateTime ElapsedTime { get; set; }

        /// <summary>
        /// When job was started.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Error code, if any.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Description, if available.
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Percentage completed.
        /// </summary>
        public int PercentComplete { get; set; }

        /// <summary>
        /// Target state of VM after job complete.
        /// </summary>
        public VMComputerSystemStateInfo TargetState { get; set; }
    }
}
