namespace TalleRex.EnterpriseServer {
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver/", Name="esSystem")]
    public interface IesSystemContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        SystemSettings GetSystemSettings(string settingsName);
        
        [System.ServiceModel.OperationContractAttribute()]
        SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckIsTwilioEnabled();
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetSystemSettings(string settingsName, SystemSettings settings);
        
        [System.ServiceModel.OperationContractAttribute()]
        QuotaInfo[] GetQuotas();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetCurrentLicense();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetMachineSID();

        [System.ServiceModel.OperationContractAttribute()]
        int SetLicense(string licenseXml);
        
        [System.ServiceModel.OperationContractAttribute()]
        int DeleteLicense();
        
        [System.ServiceModel.OperationContractAttribute()]
        LicenseCommonSettings GetLicenseCommonSettings();
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetLicenseCommonSettings(LicenseCommonSettings commonSettings);
        
        [System.ServiceModel.OperationContractAttribute()]
        int VerifyLicense(string licenseXml);
        
        [System.ServiceModel.OperationContractAttribute()]
        string RequestFreeLicense(LicenseFile licenseFile);
        
        [System.ServiceModel.OperationContractAttribute()]
        string RequestPremiumLicense(LicenseFile licenseFile);
        
        [System.ServiceModel.OperationContractAttribute()]
        string UpdateLicense();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetExisted();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetBillingUrl(string sid);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetLatestVersionNumber();

        [System.ServiceModel.OperationContractAttribute()]
        bool AnyComponentDifferentVersion();

        [System.ServiceModel.OperationContractAttribute()]
        System.Nullable<System.DateTime> GetBuildDate(string version);

        [System.ServiceModel.OperationContractAttribute()]
        string GetDatabaseVersionNumber();
        
        [System.ServiceModel.OperationContractAttribute()]
        System.DateTime GetCurrentBuildDate();
        
        [System.ServiceModel.OperationContractAttribute()]
        Base.Upgrade.ServerMachine[] GetServerMachines(Base.Upgrade.ServerMachine portal);

        [System.ServiceModel.OperationContractAttribute()]
        void Upgrade(string serverIds, bool autoDisableMaintenance);
        
        [System.ServiceModel.OperationContractAttribute()]
        void ForceStop();

        [System.ServiceModel.OperationContractAttribute()]
        TaskLogDetails[] GetLastUpdateLog();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetInstallationLog(int serverId);
        
        [System.ServiceModel.OperationContractAttribute()]
        MaintenanceMode GetMaintenanceMode();
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetMaintenanceMode(MaintenanceMode mode);

        [System.ServiceModel.OperationContractAttribute()]
        string GetNeedUpdateDashboard();

        [System.ServiceModel.OperationContractAttribute()]
        int SetNeedUpdateDashboard(string needUpdate);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckHasCryptoKeyForUpgrade();

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ProxySettings GetProxySettings();

        [System.ServiceModel.OperationContractAttribute()]
        int SetProxySettings(TalleRex.Providers.Common.ProxySettings proxySettings);

        [System.ServiceModel.OperationContractAttribute()]
        int SendMail(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments);

        [System.ServiceModel.OperationContractAttribute()]
        string GetDefaultCountry();

        [System.ServiceModel.OperationContractAttribute()]
        string GetDefaultCulture();
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetDefaultLanguage();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool MasterKeyExists();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsMasterKeyEncryptedByServer();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsSQLEncryptionConverted();

        [System.ServiceModel.OperationContractAttribute()]
        void CreateMasterKey(string password);

        [System.ServiceModel.OperationContractAttribute()]
        void ConvertEncrypteds();
        
        [System.ServiceModel.OperationContractAttribute()]
        void BackupMasterKey(string fileName, string password);
        
        [System.ServiceModel.OperationContractAttribute()]
        void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword);

        [System.ServiceModel.OperationContractAttribute()]
        void RestoreMasterKeyWithPassword(string password);

        [System.ServiceModel.OperationContractAttribute()]
        void ResetRecoveryPassword(string oldPassword, string newPassword);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsMoreFieldsEncrypted();

        [System.ServiceModel.OperationContractAttribute()]
        void EncryptMoreFields();
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AreAllPasswordsSalted();

        [System.ServiceModel.OperationContractAttribute()]
        void SaltAllPasswords();
    }
}
