/*
 * Exposes replication control, the SCVMM connection, availability sets, customer subnets, port
 * profiles, virtual networks and SCVMM templates as awaitable calls on the web service proxy base.
 * Each method puts its parameters into an object array in declaration order and passes it, with an
 * operation name, to the inherited InvokeTaskAsync. It then awaits the result cast to
 * Task<object[]>. Value-returning methods cast the array's first element to their declared type,
 * and the others discard the array.
 */
namespace TalleRex.Providers.Virtualization {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ServiceModel;
    
    
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        
        /// <summary>
        /// Stops VM replication.
        /// </summary>
        public async System.Threading.Tasks.Task DisableVmReplicationAsync(string vmId) {
            // The result array is ignored, but awaiting still surfaces a faulted call, and the
            // cast throws InvalidCastException if InvokeTaskAsync returns anything other than a
            // Task<object[]>.
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("DisableVmReplication", new object[] {
                        vmId}));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ReplicationDetailInfo> GetReplicationInfoAsync(string vmId) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetReplicationInfo", new object[] {
                        vmId}));
            // The first element is the single return value. An empty array throws
            // IndexOutOfRangeException, and a differently typed element throws
            // InvalidCastException.
            return ((ReplicationDetailInfo)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task PauseReplicationAsync(string vmId) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("PauseReplication", new object[] {
                        vmId}));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task ResumeReplicationAsync(string vmId) {
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("ResumeReplication", new object[] {
                        vmId}));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<bool> ConnectToScmmServerAsync(string server) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("ConnectToScmmServer", new object[] {
                        server}));
            // Unboxing to bool means a null first element throws NullReferenceException rather
            // than giving false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<string[]> GetAvailabilitySetsAsync() {
            // Parameterless operations still pass an empty array rather than null.
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetAvailabilitySets", new object[0]));
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetAvailabilitySetAsync(string vm, string[] sets) {
            // The argument order, vm then sets, must match the remote operation's parameter order.
            // The sets array travels as one element, so the call carries exactly two arguments.
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("SetAvailabilitySet", new object[] {
                        vm,
                        sets}));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<string[]> GetVmAvailabilitySetsAsync(string vm) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetVmAvailabilitySets", new object[] {
                        vm}));
            // Because this is a reference-type cast, a null first element comes back as a null
            // array rather than throwing.
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetCustomerSubnetsAsync(string customer, SubnetVlan[] subnets) {
            // The whole SubnetVlan array is a single element of the argument array, not spread
            // into it.
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("SetCustomerSubnets", new object[] {
                        customer,
                        subnets}));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<PortProfile[]> GetPortProfilesAsync() {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetPortProfiles", new object[0]));
            return ((PortProfile[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task SetVirtualNetworkAsync(string customer, string vmId) {
            // Both arguments are plain strings, so swapping customer and vmId would compile yet
            // send the values to the wrong parameters.
            await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("SetVirtualNetwork", new object[] {
                        customer,
                        vmId}));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<VirtualNetworkSubnets[]> GetVirtualNetworkSubnetsAsync() {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetVirtualNetworkSubnets", new object[0]));
            return ((VirtualNetworkSubnets[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<VirtualNetworkSubnets> GetVirtualNetworkSubnetsByNameAsync(string name) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetVirtualNetworkSubnetsByName", new object[] {
                        name}));
            // This returns one VirtualNetworkSubnets for the given name, unlike the array from
            // GetVirtualNetworkSubnetsAsync. A null first element passes through as null.
            return ((VirtualNetworkSubnets)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ScvmmVmTemplate[]> GetScvmmTemplatesAsync() {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)this.InvokeTaskAsync("GetScvmmTemplates", new object[0]));
            // As with the other array results, an element of another array type throws
            // InvalidCastException here.
            return ((ScvmmVmTemplate[])(results[0]));
        }
    }
}
