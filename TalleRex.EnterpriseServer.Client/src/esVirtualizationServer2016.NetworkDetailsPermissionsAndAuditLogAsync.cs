namespace TalleRex.EnterpriseServer
{
	using System.Diagnostics;
	using System.Web.Services;
	using System.ComponentModel;
	using System.Web.Services.Protocols;
	using System;
	using System.Xml.Serialization;
	using System.Threading.Tasks;
	using System.CodeDom.Compiler;
	using TalleRex.Core.Web;
	using TalleRex.Providers.OS;
	using TalleRex.Providers.Common;
	using TalleRex.Providers.Virtualization;


	[WebServiceBindingAttribute(Name="esVirtualizationServer2016Soap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
	[SecurityPolicyAttribute(@"ServerPolicy")]
	[DesignerCategoryAttribute("code")]
	[ToolboxItem(false)]
	[DebuggerStepThroughAttribute()]
	[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	public partial class esVirtualizationServer2016 : ServiceProxy, IesVirtualizationServer2016Contract
	{
		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<string> EvaluateVirtualMachineTemplateAsync (System.Int32 itemId, string template)
		{
			Object[] results =await this.InvokeTaskAsync("EvaluateVirtualMachineTemplate", new Object[] {
						itemId,
						template});
			return ((string)(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<NetworkAdapterDetails> GetExternalNetworkDetailsAsync (System.Int32 packageId)
		{
			Object[] results =await this.InvokeTaskAsync("GetExternalNetworkDetails", new Object[] {
						packageId});
			return ((NetworkAdapterDetails)(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<PrivateIPAddressesPaged> GetPackagePrivateIPAddressesPagedAsync (System.Int32 packageId, string filterColumn, string filterValue, string sortColumn, System.Int32 startRow, System.Int32 maximumRows)
		{
			Object[] results =await this.InvokeTaskAsync("GetPackagePrivateIPAddressesPaged", new Object[] {
						packageId,
						filterColumn,
						filterValue,
						sortColumn,
						startRow,
						maximumRows});
			return ((PrivateIPAddressesPaged)(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<PrivateIPAddress[]> GetPackagePrivateIPAddressesAsync (System.Int32 packageId)
		{
			Object[] results =await this.InvokeTaskAsync("GetPackagePrivateIPAddresses", new Object[] {
						packageId});
			return ((PrivateIPAddress[])(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<NetworkAdapterDetails> GetPrivateNetworkDetailsAsync (System.Int32 packageId)
		{
			Object[] results =await this.InvokeTaskAsync("GetPrivateNetworkDetails", new Object[] {
						packageId});
			return ((NetworkAdapterDetails)(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<TalleRex.EnterpriseServer.VirtualMachinePermission[]> GetSpaceUserPermissionsAsync (System.Int32 packageId)
		{
			Object[] results =await this.InvokeTaskAsync("GetSpaceUserPermissions", new Object[] {
						packageId});
			return ((VirtualMachinePermission[])(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<System.Int32> UpdateSpaceUserPermissionsAsync (System.Int32 packageId, TalleRex.EnterpriseServer.VirtualMachinePermission[] permissions)
		{
			Object[] results =await this.InvokeTaskAsync("UpdateSpaceUserPermissions", new Object[] {
						packageId,
						permissions});
			return ((int)(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<LogRecord[]> GetSpaceAuditLogAsync (System.Int32 packageId, System.DateTime startPeriod, System.DateTime endPeriod, System.Int32 severity, string sortColumn, System.Int32 startRow, System.Int32 maximumRows)
		{
			Object[] results =await this.InvokeTaskAsync("GetSpaceAuditLog", new Object[] {
						packageId,
						startPeriod,
						endPeriod,
						severity,
						sortColumn,
						startRow,
						maximumRows});
			return ((LogRecord[])(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<LogRecord[]> GetVirtualMachineAuditLogAsync (System.Int32 itemId, System.DateTime startPeriod, System.DateTime endPeriod, System.Int32 severity, string sortColumn, System.Int32 startRow, System.Int32 maximumRows)
		{
			Object[] results =await this.InvokeTaskAsync("GetVirtualMachineAuditLog", new Object[] {
						itemId,
						startPeriod,
						endPeriod,
						severity,
						sortColumn,
						startRow,
						maximumRows});
			return ((LogRecord[])(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<LibraryItem[]> GetOperatingSystemTemplatesAsync (System.Int32 packageId)
		{
			Object[] results =await this.InvokeTaskAsync("GetOperatingSystemTemplates", new Object[] {
						packageId});
			return ((LibraryItem[])(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<LibraryItem[]> GetOperatingSystemTemplatesByServiceIdAsync (System.Int32 serviceId)
		{
			Object[] results =await this.InvokeTaskAsync("GetOperatingSystemTemplatesByServiceId", new Object[] {
						serviceId});
			return ((LibraryItem[])(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<System.Int32> GetMaximumCpuCoresNumberAsync (System.Int32 packageId, string server)
		{
			Object[] results =await this.InvokeTaskAsync("GetMaximumCpuCoresNumber", new Object[] {
						packageId,
						server});
			return ((int)(results[0]));
		}

		[DebuggerStepThroughAttribute()]
		[GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
		public async Task<string> GetDefaultExportPathAsync (System.Int32 itemId)
		{
			Object[] results =await this.InvokeTaskAsync("GetDefaultExportPath", new Object[] {
						itemId});
			return ((string)(results[0]));
		}
	}
}
