/*
 * Exposes replication control, virtual network, port profile, subnet and folder operations as
 * awaitable methods on the esVirtualizationServer2016 proxy. Every method follows one pattern: it
 * packs its parameters into an object array in parameter order and awaits InvokeTaskAsync with a
 * fixed operation name. When a value is returned, it casts the first element of the returned array
 * to the declared result type. The methods share no fields here, and none calls another.
 */
using System;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.Virtualization;


namespace TalleRex.EnterpriseServer
{
    public partial class esVirtualizationServer2016 : ServiceProxy, TalleRex.EnterpriseServer.IesVirtualizationServer2016Contract
    {
        /// <summary>
        /// The attribute makes the debugger step over this wrapper instead of into it; the same
        /// holds for every method below.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<ResultObject> DisableVmReplicationAsync(int itemId)
        {
            // Reading results[0] assumes the returned array has at least one element, or
            // IndexOutOfRangeException is thrown. A value of another type throws
            // InvalidCastException at the cast, while null passes through as a null ResultObject.
            object[] results = await this.InvokeTaskAsync("DisableVmReplication", new object[] { itemId });
            return (ResultObject)results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<ResultObject> PauseReplicationAsync(int itemId)
        {
            object[] results = await this.InvokeTaskAsync("PauseReplication", new object[] { itemId });
            return (ResultObject)results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<ResultObject> ResumeReplicationAsync(int itemId)
        {
            object[] results = await this.InvokeTaskAsync("ResumeReplication", new object[] { itemId });
            return (ResultObject)results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<VirtualNetwork[]> GetVirtualNetworksAsync(int? packageId)
        {
            // A packageId without a value boxes to a null element, so
            // GetVirtualNetworksAsync(null) sends { null } rather than { 0 }, and
            // GetVirtualNetworksAsync(5) sends { 5 }.
            object[] results = await this.InvokeTaskAsync("GetVirtualNetworks", new object[] { packageId });
            return (VirtualNetwork[])results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<VirtualNetworkExtended[]> GetVirtualNetworksExtendedAsync(int? packageId)
        {
            object[] results = await this.InvokeTaskAsync("GetVirtualNetworksExtended", new object[] { packageId });
            return (VirtualNetworkExtended[])results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<VirtualNetwork> GetVirtualNetworkAsync(int id)
        {
            object[] results = await this.InvokeTaskAsync("GetVirtualNetwork", new object[] { id });
            return (VirtualNetwork)results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> CreateOrUpdateVirtualNetworkAsync(VirtualNetwork network)
        {
            object[] results = await this.InvokeTaskAsync("CreateOrUpdateVirtualNetwork", new object[] { network });
            // Unlike the reference-type casts above, unboxing to int throws NullReferenceException
            // if the first element is null.
            return (int)results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteVirtualNetworkAsync(int id)
        {
            // The returned array is discarded, but awaiting still passes any exception from the
            // call on to the caller.
            await this.InvokeTaskAsync("DeleteVirtualNetwork", new object[] { id });
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task AllocateVirtualNetworkAsync(int id, int packageId)
        {
            // Arguments are positional, so id must stay before packageId. For network 7 and
            // package 3 the array is { 7, 3 }, and swapping them would send 3 as the id.
            await this.InvokeTaskAsync("AllocateVirtualNetwork", new object[] { id, packageId });
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeallocateVirtualNetworkAsync(int id, int packageId)
        {
            await this.InvokeTaskAsync("DeallocateVirtualNetwork", new object[] { id, packageId });
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.PortProfile[]> GetPortProfilesAsync(int serviceId)
        {
            object[] results = await this.InvokeTaskAsync("GetPortProfiles", new object[] { serviceId });
            return (TalleRex.Providers.Virtualization.PortProfile[])results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<ServiceVirtualNetworkSubnets[]> GetAllVirtualNetworkSubnetsAsync()
        {
            // Operations without parameters get an empty argument array, not null.
            object[] results = await this.InvokeTaskAsync("GetAllVirtualNetworkSubnets", new object[0]);
            return (ServiceVirtualNetworkSubnets[])results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<ServiceVirtualNetworkSubnets[]> GetAvailableForImportVirtualNetworkSubnetsAsync()
        {
            object[] results = await this.InvokeTaskAsync("GetAvailableForImportVirtualNetworkSubnets", new object[0]);
            return (ServiceVirtualNetworkSubnets[])results[0];
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<UserInfo[]> GetFoldersAsync(int serviceId)
        {
            // A null first element comes back to the caller as a null UserInfo array.
            object[] results = await this.InvokeTaskAsync("GetFolders", new object[] { serviceId });
            return (UserInfo[])results[0];
        }
    }
}
