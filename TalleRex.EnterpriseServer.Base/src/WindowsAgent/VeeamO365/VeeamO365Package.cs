#pragma warning disable CA1819 // Properties should not return arrays

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365Package
    {
        /// <summary>
        /// CA1819 is suppressed for this file so the jobs can stay an array.
        /// </summary>
        public VeeamO365Job[] Jobs { get; set; }
    }
}
