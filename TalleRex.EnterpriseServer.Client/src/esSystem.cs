using TalleRex.EnterpriseServer.Base.Upgrade;
namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esSystemSoap", Namespace="http://elvilio/TalleRex/enterpriseserver/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public class esSystem : ServiceProxy, IesSystemContract {

        public esSystem() {
            this.Url = "http://localhost/esSystem.asmx";
		    base.Configure(null);
        }
        public esSystem(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esSystem.asmx";

		    base.Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSystemSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SystemSettings GetSystemSettings(string settingsName)
        {
            object[] results = this.Invoke("GetSystemSettings", new object[] {settingsName});
            return ((SystemSettings)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSystemSettingsActive", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt)
        {
            object[] results = this.Invoke("GetSystemSettingsActive", new object[] {
                        settingsName,
                        decrypt});
            return ((SystemSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckIsTwilioEnabled", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckIsTwilioEnabled()
        {
            object[] results = this.Invoke("CheckIsTwilioEnabled", new object[0]);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetSystemSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetSystemSettings(string settingsName, SystemSettings settings)
        {
            object[] results = this.Invoke("SetSystemSettings", new object[] {
                        settingsName,
                        settings});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetQuotas", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public QuotaInfo[] GetQuotas()
        {
            object[] results = this.Invoke("GetQuotas", new object[0]);
            return ((QuotaInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCurrentLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCurrentLicense()
        {
            object[] results = this.Invoke("GetCurrentLicense", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMachineSID", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMachineSID()
        {
            object[] results = this.Invoke("GetMachineSID", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetLicense(string licenseXml)
        {
            object[] results = this.Invoke("SetLicense", new object[] {
                        licenseXml});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteLicense()
        {
            object[] results = this.Invoke("DeleteLicense", new object[0]);
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLicenseCommonSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LicenseCommonSettings GetLicenseCommonSettings()
        {
            object[] results = this.Invoke("GetLicenseCommonSettings", new object[0]);
            return ((LicenseCommonSettings)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetLicenseCommonSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetLicenseCommonSettings(LicenseCommonSettings commonSettings)
        {
            object[] results = this.Invoke("SetLicenseCommonSettings", new object[] {
                        commonSettings});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/VerifyLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int VerifyLicense(string licenseXml)
        {
            object[] results = this.Invoke("VerifyLicense", new object[] {
                        licenseXml});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RequestFreeLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RequestFreeLicense(LicenseFile licenseFile)
        {
            object[] results = this.Invoke("RequestFreeLicense", new object[] {
                        licenseFile});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RequestPremiumLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RequestPremiumLicense(LicenseFile licenseFile)
        {
            object[] results = this.Invoke("RequestPremiumLicense", new object[] {
                        licenseFile});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateLicense", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateLicense()
        {
            object[] results = this.Invoke("UpdateLicense", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetExisted", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetExisted()
        {
            object[] results = this.Invoke("GetExisted", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBillingUrl", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetBillingUrl(string sid)
        {
            object[] results = this.Invoke("GetBillingUrl", new object[] {
                        sid});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLatestVersionNumber", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLatestVersionNumber()
        {
            object[] results = this.Invoke("GetLatestVersionNumber", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AnyComponentDifferentVersion", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AnyComponentDifferentVersion()
        {
            object[] results = this.Invoke("AnyComponentDifferentVersion", new object[0]);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBuildDate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> GetBuildDate(string version)
        {
            object[] results = this.Invoke("GetBuildDate", new object[] {
                        version});
            return ((System.Nullable<System.DateTime>)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDatabaseVersionNumber", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDatabaseVersionNumber()
        {
            object[] results = this.Invoke("GetDatabaseVersionNumber", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCurrentBuildDate", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetCurrentBuildDate()
        {
            object[] results = this.Invoke("GetCurrentBuildDate", new object[0]);
            return ((System.DateTime)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetServerMachines", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerMachine[] GetServerMachines(ServerMachine portal)
        {
            object[] results = this.Invoke("GetServerMachines", new object[] {
                        portal});
            return ((ServerMachine[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/Upgrade", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Upgrade(string serverIds, bool autoDisableMaintenance)
        {
            this.Invoke("Upgrade", new object[] {
                        serverIds,
                        autoDisableMaintenance});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ForceStop", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ForceStop()
        {
            this.Invoke("ForceStop", new object[0]);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLastUpdateLog", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaskLogDetails[] GetLastUpdateLog()
        {
            object[] results = this.Invoke("GetLastUpdateLog", new object[0]);
            return ((TaskLogDetails[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetInstallationLog", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInstallationLog(int serverId)
        {
            object[] results = this.Invoke("GetInstallationLog", new object[] {
                        serverId});
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMaintenanceMode", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MaintenanceMode GetMaintenanceMode()
        {
            object[] results = this.Invoke("GetMaintenanceMode", new object[0]);
            return ((MaintenanceMode)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetMaintenanceMode", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetMaintenanceMode(MaintenanceMode mode)
        {
            object[] results = this.Invoke("SetMaintenanceMode", new object[] {
                        mode});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetNeedUpdateDashboard", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetNeedUpdateDashboard()
        {
            object[] results = this.Invoke("GetNeedUpdateDashboard", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetNeedUpdateDashboard", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetNeedUpdateDashboard(string needUpdate)
        {
            object[] results = this.Invoke("SetNeedUpdateDashboard", new object[] {
                        needUpdate});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckHasCryptoKeyForUpgrade", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckHasCryptoKeyForUpgrade()
        {
            object[] results = this.Invoke("CheckHasCryptoKeyForUpgrade", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetProxySettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProxySettings GetProxySettings()
        {
            object[] results = this.Invoke("GetProxySettings", new object[0]);
            return ((ProxySettings)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetProxySettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetProxySettings(ProxySettings proxySettings)
        {
            object[] results = this.Invoke("SetProxySettings", new object[] {
                        proxySettings});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendMail", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SendMail(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments)
        {
            object[] results = this.Invoke("SendMail", new object[] {
                        from,
                        to,
                        subject,
                        body,
                        isHtml,
                        attachments});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDefaultCountry", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDefaultCountry()
        {
            object[] results = this.Invoke("GetDefaultCountry", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDefaultCulture", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDefaultCulture()
        {
            object[] results = this.Invoke("GetDefaultCulture", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDefaultLanguage", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDefaultLanguage()
        {
            object[] results = this.Invoke("GetDefaultLanguage", new object[0]);
            return ((string)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/MasterKeyExists", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool MasterKeyExists()
        {
            object[] results = this.Invoke("MasterKeyExists", new object[0]);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsMasterKeyEncryptedByServer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsMasterKeyEncryptedByServer()
        {
            object[] results = this.Invoke("IsMasterKeyEncryptedByServer", new object[0]);
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsSQLEncryptionConverted", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsSQLEncryptionConverted()
        {
            object[] results = this.Invoke("IsSQLEncryptionConverted", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateMasterKey", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateMasterKey(string password)
        {
            this.Invoke("CreateMasterKey", new object[] {
                        password});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ConvertEncrypteds", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConvertEncrypteds()
        {
            this.Invoke("ConvertEncrypteds", new object[0]);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/BackupMasterKey", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void BackupMasterKey(string fileName, string password)
        {
            this.Invoke("BackupMasterKey", new object[] {
                        fileName,
                        password});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RestoreMasterKey", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            this.Invoke("RestoreMasterKey", new object[] {
                        fileName,
                        decryptPassword,
                        newRecoveryPassword});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RestoreMasterKeyWithPassword", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RestoreMasterKeyWithPassword(string password)
        {
            this.Invoke("RestoreMasterKeyWithPassword", new object[] {
                        password});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ResetRecoveryPassword", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            this.Invoke("ResetRecoveryPassword", new object[] {
                        oldPassword,
                        newPassword});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsMoreFieldsEncrypted", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsMoreFieldsEncrypted()
        {
            object[] results = this.Invoke("IsMoreFieldsEncrypted", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/EncryptMoreFields", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EncryptMoreFields()
        {
            this.Invoke("EncryptMoreFields", new object[0]);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AreAllPasswordsSalted", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AreAllPasswordsSalted()
        {
            object[] results = this.Invoke("AreAllPasswordsSalted", new object[0]);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SaltAllPasswords", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaltAllPasswords()
        {
            this.Invoke("SaltAllPasswords", new object[0]);
        }

        public async Task<SystemSettings> GetSystemSettingsAsync(string settingsName) {
            object[] inObjects = new object[] {
                settingsName
            };
            Task<object[]> task = this.InvokeTaskAsync("GetSystemSettings", inObjects);
            object [] results = await task;
            return (SystemSettings)(results[0]);
        }

        public async Task<SystemSettings> GetSystemSettingsActiveAsync(string settingsName, bool decrypt) {
            object[] inObjects = new object[] {
                settingsName,
                decrypt
            };
            Task<object[]> task = this.InvokeTaskAsync("GetSystemSettingsActive", inObjects);
            object [] results = await task;
            return (SystemSettings)(results[0]);
        }
        
        public async Task<bool> CheckIsTwilioEnabledAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("CheckIsTwilioEnabled", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }

        public async Task<int> SetSystemSettingsAsync(string settingsName, SystemSettings settings) {
            object[] inObjects = new object[] {
                settingsName,
                settings
            };
            Task<object[]> task = this.InvokeTaskAsync("SetSystemSettings", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }
        
        public async Task<QuotaInfo[]> GetQuotasAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetQuotas", inObjects);
            object [] results = await task;
            return (QuotaInfo[])(results[0]);
        }
        
        public async Task<string> GetCurrentLicenseAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetCurrentLicense", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }
        
        public async Task<string> GetMachineSIDAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetMachineSID", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }
        
        public async Task<int> SetLicenseAsync(string licenseXml) {
            object[] inObjects = new object[] {
                licenseXml
            };
            Task<object[]> task = this.InvokeTaskAsync("SetLicense", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }
        
        public async Task<int> DeleteLicenseAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("DeleteLicense", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }
        
        public async Task<LicenseCommonSettings> GetLicenseCommonSettingsAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetLicenseCommonSettings", inObjects);
            object [] results = await task;
            return (LicenseCommonSettings)(results[0]);
        }

        public async Task<int> SetLicenseCommonSettingsAsync(LicenseCommonSettings commonSettings) {
            object[] inObjects = new object[] {
                commonSettings
            };
            Task<object[]> task = this.InvokeTaskAsync("SetLicenseCommonSettings", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }

        public async Task<int> VerifyLicenseAsync(string licenseXml) {
            object[] inObjects = new object[] {
                licenseXml
            };
            Task<object[]> task = this.InvokeTaskAsync("VerifyLicense", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }
        
        public async Task<string> RequestFreeLicenseAsync(LicenseFile licenseFile) {
            object[] inObjects = new object[] {
                licenseFile
            };
            Task<object[]> task = this.InvokeTaskAsync("RequestFreeLicense", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }
        
        public async Task<string> RequestPremiumLicenseAsync(LicenseFile licenseFile) {
            object[] inObjects = new object[] {
                licenseFile
            };
            Task<object[]> task = this.InvokeTaskAsync("RequestPremiumLicense", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }
        
        public async Task<string> UpdateLicenseAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("UpdateLicense", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }
        
        public async Task<string> GetExistedAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetExisted", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<string> GetBillingUrlAsync(string sid) {
            object[] inObjects = new object[] {
                sid
            };
            Task<object[]> task = this.InvokeTaskAsync("GetBillingUrl", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<string> GetLatestVersionNumberAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetLatestVersionNumber", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<bool> AnyComponentDifferentVersionAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("AnyComponentDifferentVersion", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }

        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public async Task<System.Nullable<System.DateTime>> GetBuildDateAsync(string version) {
            object[] inObjects = new object[] {
                version
            };
            Task<object[]> task = this.InvokeTaskAsync("GetBuildDate", inObjects);
            object [] results = await task;
            return (System.Nullable<System.DateTime>)(results[0]);
        }
        
        public async Task<string> GetDatabaseVersionNumberAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetDatabaseVersionNumber", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<System.DateTime> GetCurrentBuildDateAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetCurrentBuildDate", inObjects);
            object [] results = await task;
            return (System.DateTime)(results[0]);
        }

        public async Task<ServerMachine[]> GetServerMachinesAsync(ServerMachine portal) {
            object[] inObjects = new object[] {
                portal
            };
            Task<object[]> task = this.InvokeTaskAsync("GetServerMachines", inObjects);
            object [] results = await task;
            return (ServerMachine[])(results[0]);
        }

        public async Task UpgradeAsync(string serverIds, bool autoDisableMaintenance) {
            object[] inObjects = new object[] {
                serverIds,
                autoDisableMaintenance
            };
            Task<object[]> task = this.InvokeTaskAsync("Upgrade", inObjects);
            await task;
        }

        public async Task ForceStopAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("ForceStop", inObjects);
            await task;
        }
        
        public async Task<TaskLogDetails[]> GetLastUpdateLogAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetLastUpdateLog", inObjects);
            object [] results = await task;
            return (TaskLogDetails[])(results[0]);
        }

        public async Task<string> GetInstallationLogAsync(int serverId) {
            object[] inObjects = new object[] {
                serverId
            };
            Task<object[]> task = this.InvokeTaskAsync("GetInstallationLog", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<MaintenanceMode> GetMaintenanceModeAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetMaintenanceMode", inObjects);
            object [] results = await task;
            return (MaintenanceMode)(results[0]);
        }

        public async Task<int> SetMaintenanceModeAsync(MaintenanceMode mode) {
            object[] inObjects = new object[] {
                mode
            };
            Task<object[]> task = this.InvokeTaskAsync("SetMaintenanceMode", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }

        public async Task<string> GetNeedUpdateDashboardAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetNeedUpdateDashboard", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<int> SetNeedUpdateDashboardAsync(string needUpdate) {
            object[] inObjects = new object[] {
                needUpdate
            };
            Task<object[]> task = this.InvokeTaskAsync("SetNeedUpdateDashboard", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }

        public async Task<bool> CheckHasCryptoKeyForUpgradeAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("CheckHasCryptoKeyForUpgrade", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }
        
        public async Task<ProxySettings> GetProxySettingsAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetProxySettings", inObjects);
            object [] results = await task;
            return (ProxySettings)(results[0]);
        }

        public async Task<int> SetProxySettingsAsync(ProxySettings proxySettings) {
            object[] inObjects = new object[] {
                proxySettings
            };
            Task<object[]> task = this.InvokeTaskAsync("SetProxySettings", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }
        
        public async Task<int> SendMailAsync(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments) {
            object[] inObjects = new object[] {
                from,
                to,
                subject,
                body,
                isHtml,
                attachments
            };
            Task<object[]> task = this.InvokeTaskAsync("SendMail", inObjects);
            object [] results = await task;
            return (int)(results[0]);
        }

        public async Task<string> GetDefaultCountryAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetDefaultCountry", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<string> GetDefaultCultureAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetDefaultCulture", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }
        
        public async Task<string> GetDefaultLanguageAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("GetDefaultLanguage", inObjects);
            object [] results = await task;
            return (string)(results[0]);
        }

        public async Task<bool> MasterKeyExistsAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("MasterKeyExists", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }

        public async Task<bool> IsMasterKeyEncryptedByServerAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("IsMasterKeyEncryptedByServer", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }

        public async Task<bool> IsSQLEncryptionConvertedAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("IsSQLEncryptionConverted", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }
        
        public async Task CreateMasterKeyAsync(string password) {
            object[] inObjects = new object[] {
                password
            };
            Task<object[]> task = this.InvokeTaskAsync("CreateMasterKey", inObjects);
            await task;
        }
        
        public async Task ConvertEncryptedsAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("ConvertEncrypteds", inObjects);
            await task;
        }
        
        public async Task BackupMasterKeyAsync(string fileName, string password) {
            object[] inObjects = new object[] {
                fileName,
                password
            };
            Task<object[]> task = this.InvokeTaskAsync("BackupMasterKey", inObjects);
            await task;
        }

        public async Task RestoreMasterKeyAsync(string fileName, string decryptPassword, string newRecoveryPassword) {
            object[] inObjects = new object[] {
                fileName,
                decryptPassword,
                newRecoveryPassword
            };
            Task<object[]> task = this.InvokeTaskAsync("RestoreMasterKey", inObjects);
            await task;
        }
        
        public async Task RestoreMasterKeyWithPasswordAsync(string password) {
            object[] inObjects = new object[] {
                password
            };
            Task<object[]> task = this.InvokeTaskAsync("RestoreMasterKeyWithPassword", inObjects);
            await task;
        }

        public async Task ResetRecoveryPasswordAsync(string oldPassword, string newPassword) {
            object[] inObjects = new object[] {
                oldPassword,
                newPassword
            };
            Task<object[]> task = this.InvokeTaskAsync("ResetRecoveryPassword", inObjects);
            await task;
        }
        
        public async Task<bool> IsMoreFieldsEncryptedAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("IsMoreFieldsEncrypted", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }
        
        public async Task EncryptMoreFieldsAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("EncryptMoreFields", inObjects);
            await task;
        }

        public async Task<bool> AreAllPasswordsSaltedAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("AreAllPasswordsSalted", inObjects);
            object [] results = await task;
            return (bool)(results[0]);
        }

        public async Task SaltAllPasswordsAsync() {
            object[] inObjects = new object[] {
                
            };
            Task<object[]> task = this.InvokeTaskAsync("SaltAllPasswords", inObjects);
            await task;
        }
    }
}
