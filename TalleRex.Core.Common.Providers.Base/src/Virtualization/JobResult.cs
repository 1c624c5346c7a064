using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    /// <summary>
    /// Job operation result.
    /// </summary>
    [AutoDataContract]
    public class JobResult
    {
        /// <summary>
        /// Concrete situation of job.
        /// </summary>
        public ConcreteJob Job { get; set; }

        /// <summary>
        /// Completion code.
        /// </summary>
        public ReturnCode ReturnValue { get; set; }
    }
}
