/*
 * Forwards virtual machine, replication, virtual network, template and monitoring requests to the
 * enterprise server over SOAP and returns the typed reply to the caller. Every method takes the
 * same path: its arguments are copied into an object array in parameter order, the remote
 * operation is invoked by name, and the first element of the returned array is cast to the
 * declared result type. The synchronous methods carry a SoapDocumentMethodAttribute that fixes the
 * SOAP action, the request and response namespaces, and literal, wrapped parameters. The
 * asynchronous methods at the end await InvokeAsync instead. None of these methods keeps state
 * between calls.
 */
namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    
    
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract {
        
        /// <summary>
        /// The SOAP action is the shared namespace followed by the operation name. Wrapped style
        /// puts all parameters inside one element named after the operation, with one child element
        /// per parameter. Literal use serializes them by XML schema rather than by SOAP encoding.
        /// Every synchronous method below repeats this attribute with only the operation name
        /// changed.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject DeleteVirtualMachine(int itemId, bool saveFiles, bool exportVps, string exportPath) {
            // The array is positional: itemId, saveFiles, exportVps and exportPath go in the same
            // order as the method's parameters. Adding or reordering a parameter means changing
            // this list to match, or values would be sent under the wrong names.
            object[] results = this.Invoke("DeleteVirtualMachine", new object[] {
                        itemId,
                        saveFiles,
                        exportVps,
                        exportPath});
            // results[0] holds the operation's return value. A direct cast means a reply of
            // another type throws InvalidCastException instead of quietly yielding null.
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ReinstallVirtualMachine", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ReinstallVirtualMachine(int itemId, string adminPassword, bool preserveVirtualDiskFiles, bool saveVirtualDisk, bool exportVps, string exportPath) {
            // All six values are passed in declared order, two strings among four flags. The proxy
            // itself does not check any of them, so null or empty strings reach the server
            // unchanged.
            object[] results = this.Invoke("ReinstallVirtualMachine", new object[] {
                        itemId,
                        adminPassword,
                        preserveVirtualDiskFiles,
                        saveVirtualDisk,
                        exportVps,
                        exportPath});
            // This unboxes to int. If the reply carried no value, results[0] would be null and the
            // cast would throw NullReferenceException rather than returning 0.
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualMachineSummaryText", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetVirtualMachineSummaryText(int itemId) {
            object[] results = this.Invoke("GetVirtualMachineSummaryText", new object[] {
                        itemId});
            // A string cast lets null through, so a missing summary comes back to the caller as
            // null, not as an empty string.
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SendVirtualMachineSummaryLetter", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SendVirtualMachineSummaryLetter(int itemId, string to, string bcc) {
            // The to and bcc addresses are sent exactly as given, and no splitting or validation
            // happens here.
            object[] results = this.Invoke("SendVirtualMachineSummaryLetter", new object[] {
                        itemId,
                        to,
                        bcc});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificates", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Virtualization.CertificateInfo[] GetCertificates(int serviceId, string remoteServer) {
            // remoteServer goes out together with serviceId. SetReplicaServer, UnsetReplicaServer
            // and GetReplicaServer take the same first two arguments.
            object[] results = this.Invoke("GetCertificates", new object[] {
                        serviceId,
                        remoteServer});
            // A null reply yields a null array rather than an empty one, so callers should check
            // for null before iterating.
            return ((TalleRex.Providers.Virtualization.CertificateInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetReplicaServer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SetReplicaServer(int serviceId, string remoteServer, string thumbprint, string storagePath) {
            // thumbprint and storagePath travel as plain strings with no formatting applied here,
            // so they must already be in the form the server expects.
            object[] results = this.Invoke("SetReplicaServer", new object[] {
                        serviceId,
                        remoteServer,
                        thumbprint,
                        storagePath});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UnsetReplicaServer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UnsetReplicaServer(int serviceId, string remoteServer) {
            // This takes the same serviceId and remoteServer pair that SetReplicaServer sent, but
            // without the thumbprint or storage path.
            object[] results = this.Invoke("UnsetReplicaServer", new object[] {
                        serviceId,
                        remoteServer});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetReplicaServer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Virtualization.ReplicationServerInfo GetReplicaServer(int serviceId, string remoteServer) {
            // The reply is cast to ReplicationServerInfo; a null reply stays null.
            object[] results = this.Invoke("GetReplicaServer", new object[] {
                        serviceId,
                        remoteServer});
            return ((TalleRex.Providers.Virtualization.ReplicationServerInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetReplication", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Virtualization.VmReplication GetReplication(int itemId) {
            // GetReplication returns a VmReplication, which is the same type SetVmReplication
            // accepts. A caller can therefore read it, change it and send it back through
            // SetVmReplication.
            object[] results = this.Invoke("GetReplication", new object[] {
                        itemId});
            return ((TalleRex.Providers.Virtualization.VmReplication)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetReplicationInfo", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Virtualization.ReplicationDetailInfo GetReplicationInfo(int itemId) {
            // GetReplicationInfo takes the same single itemId as GetReplication but returns a
            // ReplicationDetailInfo instead of a VmReplication.
            object[] results = this.Invoke("GetReplicationInfo", new object[] {
                        itemId});
            return ((TalleRex.Providers.Virtualization.ReplicationDetailInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetVmReplication", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SetVmReplication(int itemId, TalleRex.Providers.Virtualization.VmReplication replication) {
            // The replication object is serialized into the request body as a child of the wrapper
            // element, next to itemId.
            object[] results = this.Invoke("SetVmReplication", new object[] {
                        itemId,
                        replication});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DisableVmReplication", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject DisableVmReplication(int itemId) {
            // DisableVmReplication, PauseReplication and ResumeReplication each send only itemId
            // and return the ResultObject from results[0].
            object[] results = this.Invoke("DisableVmReplication", new object[] {
                        itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/PauseReplication", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject PauseReplication(int itemId) {
            object[] results = this.Invoke("PauseReplication", new object[] {
                        itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ResumeReplication", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject ResumeReplication(int itemId) {
            object[] results = this.Invoke("ResumeReplication", new object[] {
                        itemId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualNetworks", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualNetwork[] GetVirtualNetworks([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> packageId) {
            object[] results = this.Invoke("GetVirtualNetworks", new object[] {
                        packageId});
            return ((VirtualNetwork[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualNetworksExtended", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualNetworkExtended[] GetVirtualNetworksExtended([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> packageId) {
            // This sends the same nullable packageId as GetVirtualNetworks, with the same nil
            // handling, but casts the reply to VirtualNetworkExtended[].
            object[] results = this.Invoke("GetVirtualNetworksExtended", new object[] {
                        packageId});
            return ((VirtualNetworkExtended[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetVirtualNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VirtualNetwork GetVirtualNetwork(int id) {
            // This looks up a single network by id; a null reply is passed on as null.
            object[] results = this.Invoke("GetVirtualNetwork", new object[] {
                        id});
            return ((VirtualNetwork)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CreateOrUpdateVirtualNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CreateOrUpdateVirtualNetwork(VirtualNetwork network) {
            // The whole VirtualNetwork is serialized as one argument. The int in results[0] is
            // unboxed, so a reply without a value throws here.
            object[] results = this.Invoke("CreateOrUpdateVirtualNetwork", new object[] {
                        network});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteVirtualNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteVirtualNetwork(int id) {
            // For void operations the returned array is discarded. Only an exception thrown by
            // Invoke reaches the caller.
            this.Invoke("DeleteVirtualNetwork", new object[] {
                        id});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AllocateVirtualNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AllocateVirtualNetwork(int id, int packageId) {
            // AllocateVirtualNetwork and DeallocateVirtualNetwork send the same (id, packageId)
            // pair in the same order. Swapping the two ints would still compile but would send
            // each value under the other name.
            this.Invoke("AllocateVirtualNetwork", new object[] {
                        id,
                        packageId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeallocateVirtualNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeallocateVirtualNetwork(int id, int packageId) {
            this.Invoke("DeallocateVirtualNetwork", new object[] {
                        id,
                        packageId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPortProfiles", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Virtualization.PortProfile[] GetPortProfiles(int serviceId) {
            // The result is keyed by serviceId only, and the reply is cast to PortProfile[].
            object[] results = this.Invoke("GetPortProfiles", new object[] {
                        serviceId});
            return ((TalleRex.Providers.Virtualization.PortProfile[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAllVirtualNetworkSubnets", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceVirtualNetworkSubnets[] GetAllVirtualNetworkSubnets() {
            // A parameterless operation still passes an array, an empty one, so nothing follows
            // the wrapper element.
            object[] results = this.Invoke("GetAllVirtualNetworkSubnets", new object[0]);
            return ((ServiceVirtualNetworkSubnets[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAvailableForImportVirtualNetworkSubnets", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceVirtualNetworkSubnets[] GetAvailableForImportVirtualNetworkSubnets() {
            // This works like GetAllVirtualNetworkSubnets: it sends no arguments and casts to the
            // same ServiceVirtualNetworkSubnets[] type.
            object[] results = this.Invoke("GetAvailableForImportVirtualNetworkSubnets", new object[0]);
            return ((ServiceVirtualNetworkSubnets[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetUsersForImportNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserInfo[] GetUsersForImportNetwork(int serviceId) {
            // This returns users keyed by serviceId. The userId that GetPackagesForImportNetwork
            // and ImportVirtualNetwork expect is a separate int argument.
            object[] results = this.Invoke("GetUsersForImportNetwork", new object[] {
                        serviceId});
            return ((UserInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPackagesForImportNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId) {
            // serviceId comes before userId. ImportVirtualNetwork later takes these same two ids
            // plus networkName and packageId.
            object[] results = this.Invoke("GetPackagesForImportNetwork", new object[] {
                        serviceId,
                        userId});
            return ((PackageInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ImportVirtualNetwork", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ImportVirtualNetwork(int serviceId, string networkName, int userId, int packageId) {
            // The four values go out in the order serviceId, networkName, userId, packageId, which
            // is not the order GetPackagesForImportNetwork uses for its shared ids.
            this.Invoke("ImportVirtualNetwork", new object[] {
                        serviceId,
                        networkName,
                        userId,
                        packageId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/IsVirtualNetworkEnabled", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsVirtualNetworkEnabled(int packageId) {
            // Unboxing to bool has the same null rule as the int results: an empty reply throws
            // rather than reading as false.
            object[] results = this.Invoke("IsVirtualNetworkEnabled", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/IsVirtualNetworkEnabledByServiceId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsVirtualNetworkEnabledByServiceId(int serviceId) {
            // This has the same shape as IsVirtualNetworkEnabled, but it is keyed by serviceId
            // instead of packageId.
            object[] results = this.Invoke("IsVirtualNetworkEnabledByServiceId", new object[] {
                        serviceId});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The string names the remote operation, so it has no Async suffix: IsScVmmEnabledAsync
        /// calls "IsScVmmEnabled". No SoapDocumentMethodAttribute is attached here.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsScVmmEnabledAsync(int packageId) {
            object[] results = await this.InvokeAsync("IsScVmmEnabled", new object[] {
                        packageId});
            // The cast runs after the awaited call completes, so a null or wrongly typed reply
            // surfaces as an exception from the returned task.
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<string[]> GetAvailabilitySetsAsync(int packageId) {
            // The result is cast to string[]; a null reply gives a null array.
            object[] results = await this.InvokeAsync("GetAvailabilitySets", new object[] {
                        packageId});
            return ((string[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> ConnectToScmmServerAsync(int serviceId, string server) {
            // The operation name is spelled "ConnectToScmmServer" and must match the server's
            // operation exactly, whatever the method is called.
            object[] results = await this.InvokeAsync("ConnectToScmmServer", new object[] {
                        serviceId,
                        server});
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.PerformanceMetric[]> GetPerformanceMetricsAsync(int itemId, string vmId, TalleRex.Providers.Virtualization.PerformanceMetricCounter counter) {
            // The counter enum value is passed as an ordinary argument after itemId and vmId, and
            // it is serialized along with them.
            object[] results = await this.InvokeAsync("GetPerformanceMetrics", new object[] {
                        itemId,
                        vmId,
                        counter});
            return ((TalleRex.Providers.Virtualization.PerformanceMetric[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<ServiceInfo[]> GetStorageSupportedServicesAsync() {
            // Like the other parameterless calls, this passes an empty array and casts the reply
            // to ServiceInfo[].
            object[] results = await this.InvokeAsync("GetStorageSupportedServices", new object[0]);
            return ((ServiceInfo[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ScvmmVmTemplate[]> GetScVmmTemplatesAsync(int packageId) {
            // This template lookup is keyed by packageId. GetScVmmTemplatesByServiceIdAsync does
            // the same lookup keyed by serviceId, and both return ScvmmVmTemplate[].
            object[] results = await this.InvokeAsync("GetScVmmTemplates", new object[] {
                        packageId});
            return ((TalleRex.Providers.Virtualization.ScvmmVmTemplate[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ScvmmVmTemplate[]> GetScVmmTemplatesByServiceIdAsync(int serviceId) {
            // The key here is serviceId, sent under the GetScVmmTemplatesByServiceId operation.
            object[] results = await this.InvokeAsync("GetScVmmTemplatesByServiceId", new object[] {
                        serviceId});
            return ((TalleRex.Providers.Virtualization.ScvmmVmTemplate[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<VmTemplate[]> GetVmTemplatesAsync() {
            // This sends no arguments; the package-keyed variant is
            // GetVmTemplatesByPackageIdAsync.
            object[] results = await this.InvokeAsync("GetVmTemplates", new object[0]);
            return ((VmTemplate[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<VmTemplate[]> GetVmTemplatesByPackageIdAsync(int packageId) {
            // packageId is the only argument, and the reply is cast to VmTemplate[], the same type
            // GetVmTemplatesAsync returns.
            object[] results = await this.InvokeAsync("GetVmTemplatesByPackageId", new object[] {
                        packageId});
            return ((VmTemplate[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<bool> AnyVmTemplateAsync() {
            // This sends no arguments and unboxes the reply to bool, so a missing value throws
            // instead of reading as false.
            object[] results = await this.InvokeAsync("AnyVmTemplate", new object[0]);
            return ((bool)(results[0]));
        }
    }
}
