// Copied from 026_TalleRexCoreCommonProvidersBase/src/Virtualization/JobResult.cs under the namespace of the server agent's
// VirtualizationServer2016 service and controller (011, 044).
namespace TalleRex.Providers.Virtualization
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
