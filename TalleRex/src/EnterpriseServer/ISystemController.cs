/*
 * Declares the system-wide administration contract. It covers named settings, first-run setup,
 * mail and locale defaults, licensing, version and build queries, upgrade control, maintenance
 * mode, proxy settings, and SQL master-key encryption of stored values. Several flags are read as
 * strings and written through int-returning setters taking strings, so callers compare and pass
 * their text form rather than bools. These include scheduler updating, maintenance auto-disable,
 * dashboard update and completion email.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Upgrade;

namespace TalleRex.EnterpriseServer
{
    public interface ISystemController
    {
        #region System Settings
        SystemSettings GetSystemSettings(string settingsName);
        /// <summary>
        /// Two read variants take a bool that governs decryption, while GetSystemSettings takes
        /// only the name.
        /// </summary>
        SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt);
        SystemSettings GetSystemSettingsInternal(string settingsName, bool decryptPassword);
        int SetSystemSettings(string settingsName, SystemSettings settings);

        // Setup
        bool GetSystemSetupMode();
        int SetupControlPanelAccounts(string passwordA, string passwordB, string ip);

        #endregion

        //Component Version Compare
        bool AnyComponentDifferentVersion();

        bool CheckIsTwilioEnabled();

        #region Localization
        /// <summary>
        /// Send localized email
        /// </summary>
        int SendMail(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments);       

        /// <summary>
        /// Get default server country
        /// </summary>
        string GetDefaultCountry();

        string GetDefaultCulture();
        string GetDefaultLanguage();
        #endregion

        #region License Manager

        List<QuotaInfo> GetQuotas();

        string GetCurrentLicense();

        string GetMachineSID();

        /// <summary>
        /// License XML is passed as a string both for setting and for verifying, and each call
        /// returns an int.
        /// </summary>
        int SetLicense(string licenseXml);

        LicenseCommonSettings GetLicenseCommonSettings();
        int SetLicenseCommonSettings(LicenseCommonSettings commonSettings);
        int VerifyLicense(string licenseXml);
        string RequestFreeLicense(LicenseFile licenseFile);
        string RequestPremiumLicense(LicenseFile licenseFile);
        string UpdateLicense();
        string GetExisted();
        string GetBillingUrl(string sid);

        #endregion
        string GetLatestVersionNumber();
        DateTime? GetBuildDate(string version);
        DateTime GetCurrentBuildDate();
        long GetDatabaseVersionNumber();
        string GetDatabaseBuildDate();
        /// <summary>
        /// GetServerMachinesWithDb takes the last known database version as a long, the same type
        /// GetDatabaseVersionNumber returns. GetServerMachines instead has an optional withErrorLog
        /// flag that defaults to true.
        /// </summary>
        ServerMachine[] GetServerMachinesWithDb(ServerMachine portal, long lastVersionNumber);
        ServerMachine[] GetServerMachines(ServerMachine portal, bool withErrorLog = true);

        /// <summary>
        /// This method is designed to stop the current upgrading process and enter the maintenance mode. After this process is completed, just refresh the web page status to see the progress.
        /// </summary>
        void ForceStop();

        /// <summary>
        /// Targets arrive as a single string, whereas DoUpgrade addresses one server by id, name,
        /// Guid and version string.
        /// </summary>
        void Upgrade(string serverIds, bool autoDisableMaintenance);

        TaskLogDetails[] GetLastUpdateLog();
        /// <summary>
        /// Do upgrade. 
        /// This methd is for internal call only.
        /// If you are going to do upgrade, call Upgrade(string serverIds, bool autoDisableMaintenance) instead.
        /// </summary>
        void DoUpgrade(int serverId, string serverName, Guid guid, string version);
        string GetIsSchedulerUpdating();
        int SetIsSchedulerUpdating(string isUpdated);

        string GetInstallationLog(int serverId);

        bool CheckHasCryptoKeyForUpgrade();

        MaintenanceMode GetMaintenanceMode();
        int SetMaintenanceMode(MaintenanceMode mode);

        string GetIsMaintenanceAutoDisabled();
        int SetIsMaintenanceAutoDisabled(string isAutoDisabled);

        string GetNeedUpdateDashboard();
        int SetNeedUpdateDashboard(string needUpdate);

        int SetIsCompleteEmailSent(string isCompleteEmailSent);

        string GetIsCompleteEmailSent();

        #region Proxy Settings	
        ProxySettings GetProxySettings();
        int SetProxySettings(ProxySettings proxySettings);
        #endregion

        #region SQL Encryption
        /// <summary>
        /// Master-key handling is password-driven. It covers creation with a password, backup to a
        /// file under a password, and restore from a file with a decryption password plus a new
        /// recovery password. It also covers restore with a password alone, and reset of the
        /// recovery password from the old one.
        /// </summary>
        bool MasterKeyExists();
        bool IsMasterKeyEncryptedByServer();
        /// <summary>
        /// Conversion state is an int flag with an int-taking setter. SetMoreFieldsEncrypted also
        /// takes an int, but its read side, IsMoreFieldsEncrypted, returns bool.
        /// </summary>
        int IsSQLEncryptionConverted();
        int SetSQLEncryptionConverted(int enable);
        void CreateMasterKey(string password);
        /// <summary>
        /// Both encryption pairs are string in, string out; the BigData pair is declared separately
        /// from the plain pair.
        /// </summary>
        string Encrypt(string str);
        string Decrypt(string str);
        string EncryptBigData(string str);
        string DecryptBigData(string str);
        void ConvertEncrypteds();
        void BackupMasterKey(string fileName, string password);
        void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword);
        void RestoreMasterKeyWithPassword(String password);
        void ResetRecoveryPassword(String oldPassword, String newPassword);
        int SetMoreFieldsEncrypted(int enable);
        bool IsMoreFieldsEncrypted();
        void EncryptMoreFields();
        //Password Storage Optimization 
        bool AreAllPasswordsSalted();
        /// <summary>
        /// Hash length is an int setting with its own getter and setter, next to the parameterless
        /// SaltAllPasswords.
        /// </summary>
        int GetPasswordHashLength();
        int SetPasswordHashLength(int length);
        void SaltAllPasswords();
        #endregion
    }
}
