#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract {

        /// <remarks/>
        public System.Threading.Tasks.Task<VmTemplate> GetVmTemplateByIdAsync(int id) {
            // The id is boxed into a one-element array, and Invoke<VmTemplate> decides how the
            // reply becomes a VmTemplate, so this method adds no null or error handling of its
            // own.
            return base.Invoke<VmTemplate>("GetVmTemplateById", new object[] {
                    id});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<int> SetVmTemplateAsync(VmTemplate template) {
            // The whole template object is the only argument, and the int result comes back
            // exactly as Invoke<int> yields it, with no interpretation here.
            return base.Invoke<int>("SetVmTemplate", new object[] {
                    template});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task DeleteVmTemplateAsync(int id) {
            // This calls the non-generic Invoke, so the returned Task carries no value and callers
            // can only await completion or observe a fault.
            return base.Invoke("DeleteVmTemplate", new object[] {
                    id});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<string[]> GetServersAsync(int packageId) {
            // Only packageId is sent, and the string array comes back as Invoke<string[]> produces
            // it, so an empty or null array is not normalized here.
            return base.Invoke<string[]>("GetServers", new object[] {
                    packageId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<string> GetVmServerAsync(int packageId, string vmId) {
            // The argument order is packageId then vmId, and because the array is positional,
            // swapping them would put the string where the int was.
            return base.Invoke<string>("GetVmServer", new object[] {
                    packageId,
                    vmId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachineMetaItemsPaged> GetVirtualMachinesAsync(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive) {
            // Filter, sort and paging values go through verbatim with no range checks. For
            // example, startRow 20, maximumRows 10 and recursive true give the array {packageId,
            // filterColumn, filterValue, sortColumn, 20, 10, true}.
            return base.Invoke<VirtualMachineMetaItemsPaged>("GetVirtualMachines", new object[] {
                    packageId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows,
                    recursive});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachine[]> GetVirtualMachinesByServiceIdAsync(int serviceId) {
            // The result is a VirtualMachine array from the Providers.Virtualization namespace,
            // unlike the VirtualMachineMetaItem array returned by the next method.
            return base.Invoke<TalleRex.Providers.Virtualization.VirtualMachine[]>("GetVirtualMachinesByServiceId", new object[] {
                    serviceId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachineMetaItem[]> GetVirtualMachinesBySpaceIdAsync(int serviceId) {
            // The single int parameter, serviceId, becomes the only array element, and the result
            // is typed as a VirtualMachineMetaItem array.
            return base.Invoke<VirtualMachineMetaItem[]>("GetVirtualMachinesBySpaceId", new object[] {
                    serviceId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachine> GetVirtualMachineItemAsync(int itemId) {
            // GetVirtualMachineGeneralDetailsAsync and GetVirtualMachineExtendedInfoAsync return
            // the same VirtualMachine type, so which fields are filled depends on the reply, not
            // on this method.
            return base.Invoke<TalleRex.Providers.Virtualization.VirtualMachine>("GetVirtualMachineItem", new object[] {
                    itemId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<string> EvaluateVirtualMachineTemplateAsync(int itemId, string template) {
            // itemId comes first and template second, and the template string goes through
            // untouched, including when it is null or empty.
            return base.Invoke<string>("EvaluateVirtualMachineTemplate", new object[] {
                    itemId,
                    template});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<NetworkAdapterDetails> GetExternalNetworkDetailsAsync(int packageId) {
            // This method and GetPrivateNetworkDetailsAsync share the packageId-only signature and
            // the NetworkAdapterDetails result, and they differ only in the operation-name string.
            return base.Invoke<NetworkAdapterDetails>("GetExternalNetworkDetails", new object[] {
                    packageId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<PrivateIPAddressesPaged> GetPackagePrivateIPAddressesPagedAsync(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // This has the same filter, sort and paging layout as GetVirtualMachinesAsync but
            // without the recursive flag. For example, startRow 0 and maximumRows 50 give the
            // six-element array {packageId, filterColumn, filterValue, sortColumn, 0, 50}.
            return base.Invoke<PrivateIPAddressesPaged>("GetPackagePrivateIPAddressesPaged", new object[] {
                    packageId,
                    filterColumn,
                    filterValue,
                    sortColumn,
                    startRow,
                    maximumRows});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<PrivateIPAddress[]> GetPackagePrivateIPAddressesAsync(int packageId) {
            // This is the unpaged counterpart of the method above: it sends only packageId and
            // returns a plain PrivateIPAddress array.
            return base.Invoke<PrivateIPAddress[]>("GetPackagePrivateIPAddresses", new object[] {
                    packageId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<NetworkAdapterDetails> GetPrivateNetworkDetailsAsync(int packageId) {
            // Apart from the operation string, this is identical to
            // GetExternalNetworkDetailsAsync.
            return base.Invoke<NetworkAdapterDetails>("GetPrivateNetworkDetails", new object[] {
                    packageId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<VirtualMachinePermission[]> GetSpaceUserPermissionsAsync(int packageId) {
            // The returned VirtualMachinePermission array has the same element type that
            // UpdateSpaceUserPermissionsAsync takes as input.
            return base.Invoke<VirtualMachinePermission[]>("GetSpaceUserPermissions", new object[] {
                    packageId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<int> UpdateSpaceUserPermissionsAsync(int packageId, VirtualMachinePermission[] permissions) {
            // The permissions array is a single element of the argument array rather than being
            // spread, so the call always sends exactly two arguments.
            return base.Invoke<int>("UpdateSpaceUserPermissions", new object[] {
                    packageId,
                    permissions});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<LogRecord[]> GetSpaceAuditLogAsync(int packageId, System.DateTime startPeriod, System.DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows) {
            // startPeriod and endPeriod are boxed in that order with no check that one precedes
            // the other, and severity is a plain int with no range check.
            return base.Invoke<LogRecord[]>("GetSpaceAuditLog", new object[] {
                    packageId,
                    startPeriod,
                    endPeriod,
                    severity,
                    sortColumn,
                    startRow,
                    maximumRows});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<LogRecord[]> GetVirtualMachineAuditLogAsync(int itemId, System.DateTime startPeriod, System.DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows) {
            // The seven-element layout matches GetSpaceAuditLogAsync, except that the first
            // element is an itemId rather than a packageId.
            return base.Invoke<LogRecord[]>("GetVirtualMachineAuditLog", new object[] {
                    itemId,
                    startPeriod,
                    endPeriod,
                    severity,
                    sortColumn,
                    startRow,
                    maximumRows});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.LibraryItem[]> GetOperatingSystemTemplatesAsync(int packageId) {
            // This is keyed by packageId, while the next method is keyed by serviceId, and both
            // return LibraryItem arrays.
            return base.Invoke<TalleRex.Providers.Virtualization.LibraryItem[]>("GetOperatingSystemTemplates", new object[] {
                    packageId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.LibraryItem[]> GetOperatingSystemTemplatesByServiceIdAsync(int serviceId) {
            // Only the serviceId key and the operation name differ from
            // GetOperatingSystemTemplatesAsync.
            return base.Invoke<TalleRex.Providers.Virtualization.LibraryItem[]>("GetOperatingSystemTemplatesByServiceId", new object[] {
                    serviceId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<int> GetMaximumCpuCoresNumberAsync(int packageId, string server) {
            // The server string follows packageId, and the int result is passed back as is.
            return base.Invoke<int>("GetMaximumCpuCoresNumber", new object[] {
                    packageId,
                    server});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<string> GetDefaultExportPathAsync(int itemId) {
            // Only itemId is sent, and the string result is returned without change, even if null
            // or empty.
            return base.Invoke<string>("GetDefaultExportPath", new object[] {
                    itemId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> GetOperatingSystemTemplateDiskSizeAsync(int packageId, string server, string osTemplateFile) {
            // The three arguments keep the order packageId, server, osTemplateFile, and the result
            // is an IntResult rather than a bare int.
            return base.Invoke<TalleRex.Providers.ResultObjects.IntResult>("GetOperatingSystemTemplateDiskSize", new object[] {
                    packageId,
                    server,
                    osTemplateFile});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> CreateDefaultVirtualMachineAsync(int packageId, string server, string hostname, string osTemplate, string password, string summaryLetterEmail) {
            // The six arguments are placed in parameter order, and any null or empty strings go
            // through as given.
            return base.Invoke<TalleRex.Providers.ResultObjects.IntResult>("CreateDefaultVirtualMachine", new object[] {
                    packageId,
                    server,
                    hostname,
                    osTemplate,
                    password,
                    summaryLetterEmail});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> CreateVirtualMachineAsync(int packageId, string server, string hostname, string osTemplateFile, string password, string summaryLetterEmail, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock, int externalAddressesNumber, bool randomExternalAddresses, int[] externalAddresses, int privateAddressesNumber, bool randomPrivateAddresses, string[] privateAddresses, TalleRex.Providers.Virtualization.VirtualMachine otherSettings, string[] availabilitySets, string scvmmTemplateId) {
            // The array holds all 24 parameters in signature order, so a parameter added here must
            // be inserted at the matching array position. Counts and their lists are not
            // reconciled: externalAddressesNumber 2 with a null externalAddresses array is
            // forwarded exactly so.
            return base.Invoke<TalleRex.Providers.ResultObjects.IntResult>("CreateVirtualMachine", new object[] {
                    packageId,
                    server,
                    hostname,
                    osTemplateFile,
                    password,
                    summaryLetterEmail,
                    cpuCores,
                    ramMB,
                    hddGB,
                    hddIOPSmin,
                    hddIOPSmax,
                    snapshots,
                    dvdInstalled,
                    bootFromCD,
                    numLock,
                    externalAddressesNumber,
                    randomExternalAddresses,
                    externalAddresses,
                    privateAddressesNumber,
                    randomPrivateAddresses,
                    privateAddresses,
                    otherSettings,
                    availabilitySets,
                    scvmmTemplateId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> ImportVirtualMachineAsync(int packageId, int serviceId, string vmId, string osTemplateFile, string adminPassword, bool startShutdownAllowed, bool pauseResumeAllowed, bool rebootAllowed, bool resetAllowed, bool reinstallAllowed, string externalNicMacAddress, int[] externalAddresses, string managementNicMacAddress, int managementAddress) {
            // The five adjacent bool flags are easy to misorder, because swapping two of them
            // compiles and silently exchanges which permission each value sits in. The array keeps
            // all 14 parameters in signature order.
            return base.Invoke<TalleRex.Providers.ResultObjects.IntResult>("ImportVirtualMachine", new object[] {
                    packageId,
                    serviceId,
                    vmId,
                    osTemplateFile,
                    adminPassword,
                    startShutdownAllowed,
                    pauseResumeAllowed,
                    rebootAllowed,
                    resetAllowed,
                    reinstallAllowed,
                    externalNicMacAddress,
                    externalAddresses,
                    managementNicMacAddress,
                    managementAddress});
        }

        /// <remarks/>
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public System.Threading.Tasks.Task<byte[]> GetVirtualMachineThumbnailAsync(int itemId, TalleRex.Providers.Virtualization.ThumbnailSize size) {
            // The return attribute marks the byte array as the XML base64Binary type, and the size
            // enum is boxed as the second element.
            return base.Invoke<byte[]>("GetVirtualMachineThumbnail", new object[] {
                    itemId,
                    size});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachine> GetVirtualMachineGeneralDetailsAsync(int itemId) {
            // Only itemId is sent, and the VirtualMachine result is returned as is.
            return base.Invoke<TalleRex.Providers.Virtualization.VirtualMachine>("GetVirtualMachineGeneralDetails", new object[] {
                    itemId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.VirtualMachine> GetVirtualMachineExtendedInfoAsync(int serviceId, string vmId) {
            // Unlike the itemId-keyed detail methods, this one identifies the machine by serviceId
            // and the vmId string.
            return base.Invoke<TalleRex.Providers.Virtualization.VirtualMachine>("GetVirtualMachineExtendedInfo", new object[] {
                    serviceId,
                    vmId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<int> CancelVirtualMachineJobAsync(string jobId) {
            // jobId is a string, unlike the int item ids used elsewhere, and the int result is
            // passed through unchanged.
            return base.Invoke<int>("CancelVirtualMachineJob", new object[] {
                    jobId});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateVirtualMachineHostNameAsync(int itemId, string hostname, bool updateNetBIOS) {
            // updateNetBIOS is the third element, after itemId and hostname.
            return base.Invoke<TalleRex.Providers.Common.ResultObject>("UpdateVirtualMachineHostName", new object[] {
                    itemId,
                    hostname,
                    updateNetBIOS});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> ChangeVirtualMachineStateAsync(int itemId, TalleRex.Providers.Virtualization.VirtualMachineRequestedState state) {
            // The requested state enum is boxed as the second element, and the ResultObject reply
            // is returned unchanged.
            return base.Invoke<TalleRex.Providers.Common.ResultObject>("ChangeVirtualMachineState", new object[] {
                    itemId,
                    state});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.Virtualization.ConcreteJob[]> GetVirtualMachineJobsAsync(int itemId) {
            // Only itemId is sent, and the ConcreteJob array comes back as Invoke produces it,
            // with no filtering here.
            return base.Invoke<TalleRex.Providers.Virtualization.ConcreteJob[]>("GetVirtualMachineJobs", new object[] {
                    itemId});
        }
    }
}

#pragma warning restore 1591
