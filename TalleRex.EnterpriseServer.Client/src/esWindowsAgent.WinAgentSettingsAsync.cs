using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="esWindowsAgentSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
	[ToolboxItem(false)]
	[TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
	public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy, IesWindowsAgentContract
	{
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings> GetWinAgentSettingsDefaultAsync()
        {
            object[] results = await this.InvokeTaskAsync("GetWinAgentSettingsDefault");
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings)(results[0]));
        }

        public async System.Threading.Tasks.Task<int> CreateOrUpdateWinAgentSettingsAsync(TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings settings)
        {
            object[] results = await this.InvokeTaskAsync("CreateOrUpdateWinAgentSettings", new object[] {
                        settings});
            return ((int)(results[0]));
        }

        public async System.Threading.Tasks.Task DeleteWinAgentSettingsAsync(int id)
        {
            object[] results = await this.InvokeTaskAsync("DeleteWinAgentSettings", new object[] {
                        id});
        }

        public async System.Threading.Tasks.Task ResetWinAgentSettingsAsync(int itemId, int settingId)
        {
            object[] results = await this.InvokeTaskAsync("ResetWinAgentSettings", new object[] {
                        itemId,
                        settingId});
        }

        public async System.Threading.Tasks.Task SetDeviceWinAgentSettingsAsync(int deviceId, Nullable<int> settingId)
        {
            object[] results = await this.InvokeTaskAsync("SetDeviceWinAgentSettings", new object[] {
                        deviceId,
                        settingId});
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.AppEntity[]> GetInstallersByDeviceGuidAsync(System.Guid deviceGuid)
        {
            object[] results = await this.InvokeTaskAsync("GetInstallersByDeviceGuid", new object[] {
                        deviceGuid});
            return ((TalleRex.Providers.WinAgent.AppEntity[])(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings> GetWinAgentSettingsByDeviceGuidTypeAsync(System.Guid guid, TalleRex.Providers.WinAgent.DeviceType deviceType)
        {
            object[] results = await this.InvokeTaskAsync("GetWinAgentSettingsByDeviceGuidType", new object[] {
                        guid,
                        deviceType});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings> GetWinAgentSettingsByDeviceGuidAsync(System.Guid guid)
        {
            object[] results = await this.InvokeTaskAsync("GetWinAgentSettingsByDeviceGuid", new object[] {
                        guid});
            return ((TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.OrganizationDeviceSettings> GetOrganizationDeviceSettingsByLoginAsync(TalleRex.Providers.WinAgent.DeviceType deviceType, string login)
        {
            object[] results = await this.InvokeTaskAsync("GetOrganizationDeviceSettingsByLogin", new object[] {
                        deviceType,
                        login});
            return ((TalleRex.Providers.WinAgent.OrganizationDeviceSettings)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.OrganizationDeviceSettings> GetOrganizationDeviceSettingsByDeviceGuidAsync(System.Guid deviceGuid)
        {
            object[] results = await this.InvokeTaskAsync("GetOrganizationDeviceSettingsByDeviceGuid", new object[] {
                        deviceGuid});
            return ((TalleRex.Providers.WinAgent.OrganizationDeviceSettings)(results[0]));
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.WinAgent.OrganizationDeviceSettings> GetOrganizationDeviceSettingsBySettingIdAsync(int itemId, Nullable<int> settingId, TalleRex.Providers.WinAgent.DeviceType deviceType)
        {
            object[] results = await this.InvokeTaskAsync("GetOrganizationDeviceSettingsBySettingId", new object[] {
                        itemId,
                        settingId,
                        deviceType});
            return ((TalleRex.Providers.WinAgent.OrganizationDeviceSettings)(results[0]));
        }

        public async System.Threading.Tasks.Task SetUpdateInProcessAsync(System.Guid guid, bool value)
        {
            object[] results = await this.InvokeTaskAsync("SetUpdateInProcess", new object[] {
                        guid,
                        value});
        }

        public async System.Threading.Tasks.Task SendLogsEmailAsync(System.Guid guid, int userId, string fileName, byte[] file)
        {
            object[] results = await this.InvokeTaskAsync("SendLogsEmail", new object[] {
                        guid,
                        userId,
                        fileName,
                        file});
        }
	}
}
