/*
 * Asynchronous client calls for virtual machine replication, virtual networks and related
 * virtualization lookups, each forwarded to a remote operation named by a string. Every method
 * puts its parameters into an object array in declaration order and awaits the inherited
 * InvokeTaskAsync with the operation name. Where a value is expected, it casts the first element
 * of the returned array to the declared type. The methods keep no state of their own, and no call
 * order is enforced here.
 */
namespace TalleRex.EnterpriseServer {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Threading.Tasks;
    using TalleRex.Providers.Virtualization;
    using TalleRex.Providers.Common;
    using TalleRex.Core.Web;
    using System.CodeDom.Compiler;

    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract {
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VmReplication> GetReplicationAsync(int itemId) {
            // The operation name must match the remote operation exactly, and the return value is
            // read from index 0 of the results array.
            object[] results = await this.InvokeTaskAsync("GetReplication", new object[] {
                    itemId});
            // A reference-type cast lets a null first element through as null. An element of any
            // other type throws InvalidCastException instead of being converted.
            return ((TalleRex.Providers.Virtualization.VmReplication)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ReplicationDetailInfo> GetReplicationInfoAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("GetReplicationInfo", new object[] {
                    itemId});
            return ((TalleRex.Providers.Virtualization.ReplicationDetailInfo)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> SetVmReplicationAsync(
                    int itemId,
                    TalleRex.Providers.Virtualization.VmReplication replication) {
            // Arguments are positional, so itemId must stay ahead of replication in the array to
            // reach the matching remote parameter.
            object[] results = await this.InvokeTaskAsync("SetVmReplication", new object[] {
                    itemId,
                    replication});
            // The ResultObject is returned unchanged without any check here, so the caller has to
            // read the outcome from it.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> DisableVmReplicationAsync(
                    int itemId) {
            object[] results = await this.InvokeTaskAsync("DisableVmReplication", new object[] {
                    itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> PauseReplicationAsync(
                    int itemId) {
            // Pause and Resume differ only in the operation name they send. Both pass just the
            // item id.
            object[] results = await this.InvokeTaskAsync("PauseReplication", new object[] {
                    itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> ResumeReplicationAsync(
                    int itemId) {
            object[] results = await this.InvokeTaskAsync("ResumeReplication", new object[] {
                    itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        /// <summary>
        /// IsNullable = true makes the XML serializer write a null packageId as an explicit nil
        /// element rather than leaving the element out.
        /// </summary>
        public async System.Threading.Tasks.Task<VirtualNetwork[]> GetVirtualNetworksAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<int> packageId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualNetworks", new object[] {
                    packageId});
            // A null first element comes back as a null array, not an empty one, so callers should
            // check for null before iterating.
            return ((VirtualNetwork[])(results[0]));
        }

        public async System.Threading.Tasks.Task<VirtualNetworkExtended[]> GetVirtualNetworksExtendedAsync([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] System.Nullable<int> packageId) {
            object[] results = await this.InvokeTaskAsync("GetVirtualNetworksExtended", new object[] {
                    packageId});
            return ((VirtualNetworkExtended[])(results[0]));
        }

        public async System.Threading.Tasks.Task<VirtualNetwork> GetVirtualNetworkAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetVirtualNetwork", new object[] {
                    id});
            return ((VirtualNetwork)(results[0]));
        }

        /// <summary>
        /// The int is unboxed from the first element, for example a boxed 42 becomes 42. A null
        /// element throws NullReferenceException, and a boxed value of another numeric type throws
        /// InvalidCastException.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CreateOrUpdateVirtualNetworkAsync(VirtualNetwork network) {
            object[] results = await this.InvokeTaskAsync("CreateOrUpdateVirtualNetwork", new object[] {
                    network});
            return ((int)(results[0]));
        }

        public async System.Threading.Tasks.Task DeleteVirtualNetworkAsync(int id) {
            // No value is read back, so the task completing is the only result. Any exception from
            // InvokeTaskAsync passes through the await to the caller.
            await this.InvokeTaskAsync("DeleteVirtualNetwork", new object[] {
                    id});
        }

        public async System.Threading.Tasks.Task AllocateVirtualNetworkAsync(int id, int packageId) {
            // Both arguments are int, so swapping id and packageId in the array would still
            // compile but send each value to the other parameter.
            await this.InvokeTaskAsync("AllocateVirtualNetwork", new object[] {
                    id,
                    packageId});
        }

        public async System.Threading.Tasks.Task DeallocateVirtualNetworkAsync(int id, int packageId) {
            await this.InvokeTaskAsync("DeallocateVirtualNetwork", new object[] {
                    id,
                    packageId});
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.PortProfile[]> GetPortProfilesAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("GetPortProfiles", new object[] {
                    serviceId});
            return ((TalleRex.Providers.Virtualization.PortProfile[])(results[0]));
        }

        public async System.Threading.Tasks.Task<ServiceVirtualNetworkSubnets[]> GetAllVirtualNetworkSubnetsAsync() {
            // An empty array, not null, is passed for operations that take no parameters.
            object[] results = await this.InvokeTaskAsync("GetAllVirtualNetworkSubnets", new object[0]);
            return ((ServiceVirtualNetworkSubnets[])(results[0]));
        }

        public async System.Threading.Tasks.Task<ServiceVirtualNetworkSubnets[]> GetAvailableForImportVirtualNetworkSubnetsAsync() {
            object[] results = await this.InvokeTaskAsync("GetAvailableForImportVirtualNetworkSubnets", new object[0]);
            return ((ServiceVirtualNetworkSubnets[])(results[0]));
        }

        /// <summary>
        /// The userId that GetPackagesForImportNetwork and ImportVirtualNetwork accept has the same
        /// name and type as the ids in the UserInfo results returned here.
        /// </summary>
        public async System.Threading.Tasks.Task<UserInfo[]> GetUsersForImportNetworkAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("GetUsersForImportNetwork", new object[] {
                    serviceId});
            return ((UserInfo[])(results[0]));
        }

        public async System.Threading.Tasks.Task<PackageInfo[]> GetPackagesForImportNetworkAsync(
                    int serviceId,
                    int userId) {
            // serviceId comes before userId, matching the order of the method's own parameters.
            object[] results = await this.InvokeTaskAsync("GetPackagesForImportNetwork", new object[] {
                    serviceId,
                    userId});
            return ((PackageInfo[])(results[0]));
        }

        public async System.Threading.Tasks.Task ImportVirtualNetworkAsync(
                    int serviceId,
                    string networkName,
                    int userId,
                    int packageId) {
            // All four values are sent positionally in parameter order, and networkName is passed
            // as given, null included.
            await this.InvokeTaskAsync("ImportVirtualNetwork", new object[] {
                    serviceId,
                    networkName,
                    userId,
                    packageId});
        }

        public async System.Threading.Tasks.Task<bool> IsScVmmEnabledAsync(int packageId) {
            // The bool is unboxed from the first element, so a null element throws
            // NullReferenceException rather than yielding false.
            object[] results = await this.InvokeTaskAsync("IsScVmmEnabled", new object[] {
                    packageId});
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<string[]> GetAvailabilitySetsAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetAvailabilitySets", new object[] {
                    packageId});
            return ((string[])(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> ConnectToScmmServerAsync(
                    int serviceId,
                    string server) {
            // The server string is forwarded unchanged alongside serviceId, and the bool answer is
            // unboxed under the same null rule as the other bool calls.
            object[] results = await this.InvokeTaskAsync("ConnectToScmmServer", new object[] {
                    serviceId,
                    server});
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.PerformanceMetric[]> GetPerformanceMetricsAsync(
                    int itemId,
                    string vmId,
                    TalleRex.Providers.Virtualization.PerformanceMetricCounter counter) {
            // The counter enum is boxed into the array along with the item id and the vmId string.
            object[] results = await this.InvokeTaskAsync("GetPerformanceMetrics", new object[] {
                    itemId,
                    vmId,
                    counter});
            return ((TalleRex.Providers.Virtualization.PerformanceMetric[])(results[0]));
        }

        public async System.Threading.Tasks.Task<ServiceInfo[]> GetStorageSupportedServicesAsync() {
            // Parameterless like the subnet queries above, and it returns a ServiceInfo array that
            // may be null.
            object[] results = await this.InvokeTaskAsync("GetStorageSupportedServices", new object[0]);
            return ((ServiceInfo[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ScvmmVmTemplate[]> GetScVmmTemplatesAsync(
                    int packageId) {
            // The template array is cast as is, with a null first element giving null.
            object[] results = await this.InvokeTaskAsync("GetScVmmTemplates", new object[] {
                    packageId});
            return ((TalleRex.Providers.Virtualization.ScvmmVmTemplate[])(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> IsVirtualNetworkEnabledAsync(int packageId) {
            // This check is keyed by package, while the next method asks the same question by
            // service through a separate remote operation.
            object[] results = await this.InvokeTaskAsync("IsVirtualNetworkEnabled", new object[] {
                    packageId});
            return ((bool)(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> IsVirtualNetworkEnabledByServiceIdAsync(int serviceId) {
            // Keyed by serviceId, and it follows the same bool unboxing rule, so a null result
            // throws NullReferenceException.
            object[] results = await this.InvokeTaskAsync("IsVirtualNetworkEnabledByServiceId", new object[] {
                    serviceId});
            return ((bool)(results[0]));
        }
    }
}
