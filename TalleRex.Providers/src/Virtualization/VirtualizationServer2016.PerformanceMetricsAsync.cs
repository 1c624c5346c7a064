/*
 * Fetches performance metrics for one virtual machine and counter through an awaited web service
 * call, returning the call's first result as a metric array.
 */
#pragma warning disable 1591

namespace TalleRex.Providers.Virtualization {
    #region

    using System.Threading.Tasks;
    using System.Web.Services;
    using TalleRex.Core.Web;

    #endregion


    public partial class VirtualizationServer2016: HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        public async System.Threading.Tasks.Task<PerformanceMetric[]> GetPerformanceMetricsAsync(string vmId, PerformanceMetricCounter counter) {
            object[] vm = await InvokeTaskAsync("GetPerformanceMetrics", new object[] {
                        vmId,
                        counter});
            // The first element of the returned object array holds the operation's return value;
            // the cast throws if it is another type.
            return (PerformanceMetric[])vm[0];
        }
}
}
