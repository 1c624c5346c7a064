namespace TalleRex.EnterpriseServer
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Threading.Tasks;
    using TalleRex.Core.Web;
    using TalleRex.Core.Data;
    using TalleRex.Core;
    using TalleRex.EnterpriseServer.Base.Virtualization;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.Virtualization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esVirtualizationServer2016Soap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class esVirtualizationServer2016 : TalleRex.Core.Web.ServiceProxy, IesVirtualizationServer2016Contract
    {

        public async Task<TalleRex.Providers.Virtualization.ScvmmVmTemplate[]> GetScVmmTemplatesByServiceIdAsync(int serviceId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetScVmmTemplatesByServiceId", new object[] {
                        serviceId}));
            return ((TalleRex.Providers.Virtualization.ScvmmVmTemplate[])(results[0]));
        }

        public async Task<VmTemplate[]> GetVmTemplatesAsync() {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVmTemplates", new object[0]));
            return ((VmTemplate[])(results[0]));
        }

        public async Task<VmTemplate[]> GetVmTemplatesByPackageIdAsync(int packageId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVmTemplatesByPackageId", new object[] {
                        packageId}));
            return ((VmTemplate[])(results[0]));
        }

        public async Task<bool> AnyVmTemplateAsync() {
            object[] results = (object[])(await this.InvokeTaskAsync("AnyVmTemplate", new object[0]));
            return ((bool)(results[0]));
        }

        public async Task<VmTemplate> GetVmTemplateByIdAsync(int id) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVmTemplateById", new object[] {
                        id}));
            return ((VmTemplate)(results[0]));
        }

        public async Task<int> SetVmTemplateAsync(VmTemplate template) {
            object[] results = (object[])(await this.InvokeTaskAsync("SetVmTemplate", new object[] {
                        template}));
            return ((int)(results[0]));
        }

        public async Task DeleteVmTemplateAsync(int id) {
            object[] results = (object[])(await this.InvokeTaskAsync("DeleteVmTemplate", new object[] {
                        id}));
        }

        public async Task<string[]> GetServersAsync(int packageId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetServers", new object[] {
                        packageId}));
            return ((string[])(results[0]));
        }

        public async Task<string> GetVmServerAsync(int packageId, string vmId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVmServer", new object[] {
                        packageId,
                        vmId}));
            return ((string)(results[0]));
        }

        public async Task<VirtualMachineMetaItemsPaged> GetVirtualMachinesAsync(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVirtualMachines", new object[] {
                        packageId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        recursive}));
            return ((VirtualMachineMetaItemsPaged)(results[0]));
        }

        public async Task<TalleRex.Providers.Virtualization.VirtualMachine[]> GetVirtualMachinesByServiceIdAsync(int serviceId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVirtualMachinesByServiceId", new object[] {
                        serviceId}));
            return ((TalleRex.Providers.Virtualization.VirtualMachine[])(results[0]));
        }

        public async Task<VirtualMachineMetaItem[]> GetVirtualMachinesBySpaceIdAsync(int serviceId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVirtualMachinesBySpaceId", new object[] {
                        serviceId}));
            return ((VirtualMachineMetaItem[])(results[0]));
        }

        public async Task<TalleRex.Providers.Virtualization.VirtualMachine> GetVirtualMachineItemAsync(int itemId) {
            object[] results = (object[])(await this.InvokeTaskAsync("GetVirtualMachineItem", new object[] {
                        itemId}));
            return ((TalleRex.Providers.Virtualization.VirtualMachine)(results[0]));
        }

        public async Task<string> CreateVirtualMachineAsync(int itemId, string template) {
            object[] results = (object[])(await this.InvokeTaskAsync("CreateVirtualMachine", new object[] {
                        itemId,
                        template}));
            return ((string)(results[0]));
        }
    }
}
