namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Data;
    using TalleRex.Providers.WinAgent;
    using TalleRex.EnterpriseServer.Base.WindowsAgent;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;
    using TalleRex.Core.Web;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esWindowsAgentSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class esWindowsAgent : TalleRex.Core.Web.ServiceProxy, IesWindowsAgentContract {
        public esWindowsAgent() {
            this.Url = "http://localhost/esWindowsAgent.asmx";
            this.Configure(null);
        }

        public esWindowsAgent(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esWindowsAgent.asmx";
            this.Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetIoTTwin", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceTwin GetIoTTwin(int deviceId) {
            object[] results = this.Invoke("GetIoTTwin", new object[] {
                        deviceId});
            return ((DeviceTwin)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateIoTDesiredProperies", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateIoTDesiredProperies(int deviceId, TwinProperty[] desiredProperties) {
            this.Invoke("UpdateIoTDesiredProperies", new object[] {
                        deviceId,
                        desiredProperties});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetWinAgentSettingsDataSource", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetWinAgentSettingsDataSource([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> itemId) {
            object[] results = this.Invoke("GetWinAgentSettingsDataSource", new object[] {
                        itemId});
            return ((System.Data.DataTable)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetWinAgentSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WinAgentSettings GetWinAgentSettings(int id) {
            object[] results = this.Invoke("GetWinAgentSettings", new object[] {
                        id});
            return ((WinAgentSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetWinAgentSettingsDefault", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WinAgentSettings GetWinAgentSettingsDefault() {
            object[] results = this.Invoke("GetWinAgentSettingsDefault", new object[0]);
            return ((WinAgentSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateOrUpdateWinAgentSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int CreateOrUpdateWinAgentSettings(WinAgentSettings settings) {
            object[] results = this.Invoke("CreateOrUpdateWinAgentSettings", new object[] {
                        settings});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteWinAgentSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteWinAgentSettings(int id) {
            this.Invoke("DeleteWinAgentSettings", new object[] {
                        id});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ResetWinAgentSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResetWinAgentSettings(int itemId, int settingId) {
            this.Invoke("ResetWinAgentSettings", new object[] {
                        itemId,
                        settingId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetDeviceWinAgentSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetDeviceWinAgentSettings(int deviceId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId) {
            this.Invoke("SetDeviceWinAgentSettings", new object[] {
                        deviceId,
                        settingId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetInstallersByDeviceGuid", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AppEntity[] GetInstallersByDeviceGuid(System.Guid deviceGuid) {
            object[] results = this.Invoke("GetInstallersByDeviceGuid", new object[] {
                        deviceGuid});
            return ((AppEntity[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetWinAgentSettingsByDeviceGuidType", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WinAgentSettings GetWinAgentSettingsByDeviceGuidType(System.Guid guid, DeviceType deviceType) {
            object[] results = this.Invoke("GetWinAgentSettingsByDeviceGuidType", new object[] {
                        guid,
                        deviceType});
            return ((WinAgentSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetWinAgentSettingsByDeviceGuid", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public WinAgentSettings GetWinAgentSettingsByDeviceGuid(System.Guid guid) {
            object[] results = this.Invoke("GetWinAgentSettingsByDeviceGuid", new object[] {
                        guid});
            return ((WinAgentSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOrganizationDeviceSettingsByLogin", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [Obsolete]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByLogin(DeviceType deviceType, string login) {
            object[] results = this.Invoke("GetOrganizationDeviceSettingsByLogin", new object[] {
                        deviceType,
                        login});
            return ((OrganizationDeviceSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOrganizationDeviceSettingsByDeviceGuid", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsByDeviceGuid(System.Guid deviceGuid) {
            object[] results = this.Invoke("GetOrganizationDeviceSettingsByDeviceGuid", new object[] {
                        deviceGuid});
            return ((OrganizationDeviceSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOrganizationDeviceSettingsBySettingId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationDeviceSettings GetOrganizationDeviceSettingsBySettingId(int itemId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId, DeviceType deviceType) {
            object[] results = this.Invoke("GetOrganizationDeviceSettingsBySettingId", new object[] {
                        itemId,
                        settingId,
                        deviceType});
            return ((OrganizationDeviceSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetUpdateInProcess", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetUpdateInProcess(System.Guid guid, bool value) {
            this.Invoke("SetUpdateInProcess", new object[] {
                        guid,
                        value});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendLogsEmail", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendLogsEmail(System.Guid guid, int userId, string fileName, byte[] file) {
            this.Invoke("SendLogsEmail", new object[] {
                        guid,
                        userId,
                        fileName,
                        file});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTelemetry", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TelemetryInfo[] GetTelemetry(int deviceId, System.DateTime dateStart, System.DateTime dateEnd) {
            object[] results = this.Invoke("GetTelemetry", new object[] {
                        deviceId,
                        dateStart,
                        dateEnd});
            return ((TelemetryInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetGeoLocationApiKey", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetGeoLocationApiKey() {
            object[] results = this.Invoke("GetGeoLocationApiKey", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsRemoteAdUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsRemoteAdUser(int accountId) {
            object[] results = this.Invoke("IsRemoteAdUser", new object[] {
                        accountId});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDownloadAgentUrl", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDownloadAgentUrl() {
            object[] results = this.Invoke("GetDownloadAgentUrl", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDevice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceInfo GetDevice(System.Guid guid, bool withInfo) {
            object[] results = this.Invoke("GetDevice", new object[] {
                        guid,
                        withInfo});
            return ((DeviceInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDevicesByAccountId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceInfo[] GetDevicesByAccountId(int accountId) {
            object[] results = this.Invoke("GetDevicesByAccountId", new object[] {
                        accountId});
            return ((DeviceInfo[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceById", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceInfo GetDeviceById(int id, bool withInfo) {
            object[] results = this.Invoke("GetDeviceById", new object[] {
                        id,
                        withInfo});
            return ((DeviceInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDevicesPaged", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DevicesPaged GetDevicesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId) {
            object[] results = this.Invoke("GetDevicesPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        deleted,
                        organizationLocationId,
                        settingId});
            return ((DevicesPaged)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceUserInfo GetDeviceUser(System.Guid deviceUserGuid) {
            object[] results = this.Invoke("GetDeviceUser", new object[] {
                        deviceUserGuid});
            return ((DeviceUserInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceUsers", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceUserInfo[] GetDeviceUsers(int deviceId, int itemId) {
            object[] results = this.Invoke("GetDeviceUsers", new object[] {
                        deviceId,
                        itemId});
            return ((DeviceUserInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RegisterDevice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RegisterDevice(System.Guid userGuid, System.Guid deviceGuid, DeviceType deviceType, string userName, string deviceName, int itemId, int accountId, bool needAzureIoT, bool firstHeartbeat, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> settingId) {
            object[] results = this.Invoke("RegisterDevice", new object[] {
                        userGuid,
                        deviceGuid,
                        deviceType,
                        userName,
                        deviceName,
                        itemId,
                        accountId,
                        needAzureIoT,
                        firstHeartbeat,
                        settingId});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateLastHeartbeat", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateLastHeartbeat(System.Guid deviceGuid) {
            object[] results = this.Invoke("UpdateLastHeartbeat", new object[] {
                        deviceGuid});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/LightHeartbeat", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int LightHeartbeat(System.Guid deviceGuid, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.Guid> userGuid) {
            object[] results = this.Invoke("LightHeartbeat", new object[] {
                        deviceGuid,
                        userGuid});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDeviceOrgLocationById", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateDeviceOrgLocationById(int deviceId, System.Nullable<int> organizationLocationId, bool setLocationByUser=true) {
            this.Invoke("UpdateDeviceOrgLocationById", new object[] {
                        deviceId,
                        organizationLocationId,
                        setLocationByUser});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckLoginGuidApiKeyAccess", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckLoginGuidApiKeyAccess(string login, System.Guid deviceGuid, string apiKey) {
            object[] results = this.Invoke("CheckLoginGuidApiKeyAccess", new object[] {
                        login,
                        deviceGuid,
                        apiKey});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDeviceCommandById", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceCommandInfo GetDeviceCommandById(int commandId) {
            object[] results = this.Invoke("GetDeviceCommandById", new object[] {
                        commandId});
            return ((DeviceCommandInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetUserlessRegistred", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetUserlessRegistred(int deviceId) {
            this.Invoke("SetUserlessRegistred", new object[] {
                        deviceId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckGuidApiKeyAccess", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckGuidApiKeyAccess(System.Guid deviceGuid, string apiKey) {
            object[] results = this.Invoke("CheckGuidApiKeyAccess", new object[] {
                        deviceGuid,
                        apiKey});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckUserlessCredentials", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckUserlessCredentials(string login, string password) {
            object[] results = this.Invoke("CheckUserlessCredentials", new object[] {
                        login,
                        password});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserlessKey", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceUserlessCredentials GetUserlessKey(int itemId) {
            object[] results = this.Invoke("GetUserlessKey", new object[] {
                        itemId});
            return ((DeviceUserlessCredentials)(results[0]));
        }
    }
}
