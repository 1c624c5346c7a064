namespace TalleRex.EnterpriseServer.WebServices {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Web.Http;
    using TalleRex.Core.Web;

    
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DesignerCategoryAttribute("")]
    [ToolboxItemAttribute(false)]
    [DebuggerStepThroughAttribute]
    [System.Web.Http.RoutePrefixAttribute("esSystem")]
    [SecurityPolicy("ServerPolicy")]
    public class esSystemController : ApiController {
        private esSystem _service = new esSystem();


        [HttpGetAttribute()]
        [RouteAttribute("GetSystemSettings/{settingsName}")]
        public TalleRex.EnterpriseServer.SystemSettings GetSystemSettings(string settingsName) {
            return _service.GetSystemSettings(settingsName);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetSystemSettingsActive/{settingsName}/{decrypt}")]
        public TalleRex.EnterpriseServer.SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt) {
            return _service.GetSystemSettingsActive(settingsName, decrypt);
        }


        [HttpGetAttribute()]
        [RouteAttribute("CheckIsTwilioEnabled")]
        public bool CheckIsTwilioEnabled() {
            return _service.CheckIsTwilioEnabled();
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetSystemSettings/{settingsName}")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public int SetSystemSettings(string settingsName, [FromBodyAttribute()] TalleRex.EnterpriseServer.SystemSettings settings) {
            return _service.SetSystemSettings(settingsName, settings);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetQuotas")]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.QuotaInfo> GetQuotas() {
            return _service.GetQuotas();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetCurrentLicense")]
        public string GetCurrentLicense() {
            return _service.GetCurrentLicense();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetMachineSID")]
        public string GetMachineSID() {
            return _service.GetMachineSID();
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetLicense")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public int SetLicense([FromBodyAttribute()] string licenseXml) {
            return _service.SetLicense(licenseXml);
        }


        [HttpDeleteAttribute()]
        [RouteAttribute("DeleteLicense")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Full)]
        public int DeleteLicense() {
            return _service.DeleteLicense();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetLicenseCommonSettings")]
        public TalleRex.EnterpriseServer.LicenseCommonSettings GetLicenseCommonSettings() {
            return _service.GetLicenseCommonSettings();
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetLicenseCommonSettings")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public int SetLicenseCommonSettings([FromBodyAttribute()] TalleRex.EnterpriseServer.LicenseCommonSettings commonSettings) {
            return _service.SetLicenseCommonSettings(commonSettings);
        }


        [HttpPostAttribute()]
        [RouteAttribute("VerifyLicense")]
        public int VerifyLicense([FromBodyAttribute()] string licenseXml) {
            return _service.VerifyLicense(licenseXml);
        }


        [HttpPostAttribute()]
        [RouteAttribute("RequestFreeLicense")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public string RequestFreeLicense([FromBodyAttribute()] TalleRex.EnterpriseServer.LicenseFile licenseFile) {
            return _service.RequestFreeLicense(licenseFile);
        }


        [HttpPostAttribute()]
        [RouteAttribute("RequestPremiumLicense")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public string RequestPremiumLicense([FromBodyAttribute()] TalleRex.EnterpriseServer.LicenseFile licenseFile) {
            return _service.RequestPremiumLicense(licenseFile);
        }


        [HttpPatchAttribute()]
        [RouteAttribute("UpdateLicense")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public string UpdateLicense() {
            return _service.UpdateLicense();
        }

        [HttpGetAttribute()]
        [RouteAttribute("GetExisted")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public string GetExisted() {
            return _service.GetExisted();
        }

        [HttpGetAttribute()]
        [RouteAttribute("GetBillingUrl/{sid}")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.Licensing, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public string GetBillingUrl(string sid) {
            return _service.GetBillingUrl(sid);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetLatestVersionNumber")]
        public string GetLatestVersionNumber() {
            return _service.GetLatestVersionNumber();
        }


        [HttpGetAttribute()]
        [RouteAttribute("AnyComponentDifferentVersion")]
        public bool AnyComponentDifferentVersion() {
            return _service.AnyComponentDifferentVersion();
        }


        [HttpPostAttribute()]
        [RouteAttribute("GetBuildDate")]
        public System.Nullable<System.DateTime> GetBuildDate([FromBodyAttribute()] string version) {
            return _service.GetBuildDate(version);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetDatabaseVersionNumber")]
        public string GetDatabaseVersionNumber() {
            return _service.GetDatabaseVersionNumber();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetCurrentBuildDate")]
        public System.DateTime GetCurrentBuildDate() {
            return _service.GetCurrentBuildDate();
        }


        [HttpPostAttribute()]
        [RouteAttribute("GetServerMachines")]
        public TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[] GetServerMachines([FromBodyAttribute()] TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine portal) {
            return _service.GetServerMachines(portal);
        }


        [HttpPostAttribute()]
        [RouteAttribute("Upgrade/{autoDisableMaintenance}")]
        public void Upgrade([FromBodyAttribute()] string serverIds, bool autoDisableMaintenance) {
            _service.Upgrade(serverIds, autoDisableMaintenance);
        }


        [HttpGetAttribute()]
        [RouteAttribute("ForceStop")]
        public void ForceStop() {
            _service.ForceStop();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetLastUpdateLog")]
        public TalleRex.EnterpriseServer.TaskLogDetails[] GetLastUpdateLog() {
            return _service.GetLastUpdateLog();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetInstallationLog/{serverId}")]
        public string GetInstallationLog(int serverId) {
            return _service.GetInstallationLog(serverId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetMaintenanceMode")]
        public TalleRex.EnterpriseServer.MaintenanceMode GetMaintenanceMode() {
            return _service.GetMaintenanceMode();
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetMaintenanceMode/{mode}")]
        public int SetMaintenanceMode(TalleRex.EnterpriseServer.MaintenanceMode mode) {
            return _service.SetMaintenanceMode(mode);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetNeedUpdateDashboard")]
        public string GetNeedUpdateDashboard() {
            return _service.GetNeedUpdateDashboard();
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetNeedUpdateDashboard")]
        public int SetNeedUpdateDashboard([FromBodyAttribute()] string needUpdate) {
            return _service.SetNeedUpdateDashboard(needUpdate);
        }
        
        
        [HttpGetAttribute()]
        [RouteAttribute("CheckHasCryptoKeyForUpgrade")]
        public bool CheckHasCryptoKeyForUpgrade() {
            return _service.CheckHasCryptoKeyForUpgrade();
        }

        
        [HttpGetAttribute()]
        [RouteAttribute("GetProxySettings")]
        public TalleRex.Providers.Common.ProxySettings GetProxySettings() {
            return _service.GetProxySettings();
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetProxySettings")]
        public int SetProxySettings([FromBodyAttribute()] TalleRex.Providers.Common.ProxySettings proxySettings) {
            return _service.SetProxySettings(proxySettings);
        }

        [FromBodyAttribute()]
        public class SendMailArgs {
            public string from { get; set; }
            public string to { get; set; }
            public string subject { get; set; }
            public string body { get; set; }
            public bool isHtml;
            public TalleRex.EnterpriseServer.EmailAttachment[] attachments { get; set; }
        }

        [HttpPostAttribute()]
        [RouteAttribute("SendMail")]
        public int SendMail([FromBodyAttribute()] SendMailArgs body) {
            return _service.SendMail(body.from, body.to, body.subject, body.body, body.isHtml, body.attachments);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetDefaultCountry")]
        public string GetDefaultCountry() {
            return _service.GetDefaultCountry();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetDefaultCulture")]
        public string GetDefaultCulture() {
            return _service.GetDefaultCulture();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetDefaultLanguage")]
        public string GetDefaultLanguage() {
            return _service.GetDefaultLanguage();
        }

        [HttpGetAttribute()]
        [RouteAttribute("MasterKeyExists")]
        public bool MasterKeyExists() {
            return _service.MasterKeyExists();
        }

        [HttpGetAttribute()]
        [RouteAttribute("IsMasterKeyEncryptedByServer")]
        public bool IsMasterKeyEncryptedByServer() {
            return _service.IsMasterKeyEncryptedByServer();
        }

        [HttpGetAttribute()]
        [RouteAttribute("IsSQLEncryptionConverted")]
        public bool IsSQLEncryptionConverted() {
            return _service.IsSQLEncryptionConverted();
        }

        [HttpPostAttribute()]
        [RouteAttribute("CreateMasterKey")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Create)]
        public void CreateMasterKey([FromBodyAttribute()] string password) {
            _service.CreateMasterKey(password);
        }

        [HttpGetAttribute()]
        [RouteAttribute("ConvertEncrypteds")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void ConvertEncrypteds() {
            _service.ConvertEncrypteds();
        }

        [FromBodyAttribute()]
        public class RestoreMasterKeyArgs {
            public string fileName { get; set; }
            public string decryptPassword { get; set; }
            public string newRecoveryPassword { get; set; }
        }

        [HttpPostAttribute()]
        [RouteAttribute("BackupMasterKey/{fileName}")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void BackupMasterKey(string fileName, [FromBodyAttribute()] string password) {
            _service.BackupMasterKey(fileName, password);
        }

        [HttpPostAttribute()]
        [RouteAttribute("RestoreMasterKey")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void RestoreMasterKey([FromBodyAttribute()] RestoreMasterKeyArgs body) {
            _service.RestoreMasterKey(body.fileName, body.decryptPassword, body.newRecoveryPassword);
        }

        [HttpPostAttribute()]
        [RouteAttribute("RestoreMasterKeyWithPassword")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void RestoreMasterKeyWithPassword([FromBodyAttribute()] string password) {
            _service.RestoreMasterKeyWithPassword(password);
        }

        [FromBodyAttribute()]
        public class ResetRecoveryPasswordArgs {
            public string oldPassword { get; set; }
            public string newPassword { get; set; }
        }

        [HttpPostAttribute()]
        [RouteAttribute("ResetRecoveryPassword")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void ResetRecoveryPassword([FromBodyAttribute()] ResetRecoveryPasswordArgs body) {
            _service.ResetRecoveryPassword(body.oldPassword, body.newPassword);
        }

        [HttpGetAttribute()]
        [RouteAttribute("IsMoreFieldsEncrypted")]
        public bool IsMoreFieldsEncrypted() {
            return _service.IsMoreFieldsEncrypted();
        }

        [HttpGetAttribute()]
        [RouteAttribute("EncryptMoreFields")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void EncryptMoreFields() {
            _service.EncryptMoreFields();
        }

        [HttpGetAttribute()]
        [RouteAttribute("AreAllPasswordsSalted")]
        public bool AreAllPasswordsSalted() {
            return _service.AreAllPasswordsSalted();
        }

        [HttpGetAttribute()]
        [RouteAttribute("SaltAllPasswords")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.SystemSettings, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void SaltAllPasswords() {
            _service.SaltAllPasswords();
        }
    }
}
