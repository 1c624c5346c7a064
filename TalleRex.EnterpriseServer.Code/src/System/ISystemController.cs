using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Core;
using ServerMachine = TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine;

namespace TalleRex.EnterpriseServer.Code.System;

/// <summary>
/// Controller interface for system-level operations including settings, licensing, upgrades, encryption, and audit log migration.
/// </summary>
public partial interface ISystemController : TalleRex.EnterpriseServer.Code.Cryptography.ICryptoController
    {
        #region System Settings

        /// <summary>
        /// The Internal variant below takes an explicit decryptPassword flag, and the Active
        /// variant a decrypt flag.
        /// </summary>
        SystemSettings GetSystemSettings(string settingsName);
        SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt);

        SystemSettings GetSystemSettingsInternal(string settingsName, bool decryptPassword);

        int SetSystemSettings(string settingsName, SystemSettings settings);

        /// <summary>
        /// Sets one property. valueInt is optional and stays null when only the string value
        /// applies.
        /// </summary>
        int SetSystemSetting(string settingsName, string propertyName, string value, int? valueInt = null);
        bool GetSystemSetupMode();
        bool AnyComponentDifferentVersion();

        bool CheckIsTwilioEnabled();

        /// <summary>
        /// Attachments are passed as an array.
        /// </summary>
        int SendMail(string from, string to, string subject, string body,
            bool isHtml, EmailAttachment[] attachments);

        string GetDefaultCountry();
        string GetDefaultCulture();
        string GetDefaultLanguage();
        string GetPartnerOrganization();
        bool? GetIsAllowResellerToCreateCustomPlans();
        bool GetIsAllowResellerToEditTemplates();
        List<QuotaInfo> GetQuotas();
        /// <summary>
        /// When packageId is omitted, the quotas are not limited to one package.
        /// </summary>
        List<QuotaInfo> GetAccountManagementQuotas(int? packageId = null);

        #endregion

        #region License Management

        string GetCurrentLicense();
        LicenseFile GetCurrentSystemLicense();

        string GetMachineSID();
        
        /// <summary>
        /// The license is set from raw XML. VerifyLicense takes the same XML to check it without
        /// setting it.
        /// </summary>
        int SetLicense(string licenseXml);

        LicenseCommonSettings GetLicenseCommonSettings();

        int SetLicenseCommonSettings(LicenseCommonSettings commonSettings);

        int VerifyLicense(string licenseXml);

        Task<string> RequestFreeLicense(LicenseFile licenseFile);

        Task<string> RequestPremiumLicense(LicenseFile licenseFile);

        Task<string> UpdateLicense();

        Task<string> GetExisted();

        /// <summary>
        /// sid is the machine identifier, as returned by GetMachineSID.
        /// </summary>
        Task<string> GetBillingUrl(string sid);
        Task<string> GetDefaultFreeTemplate();
        /// <summary>
        /// Checks trial usage for the given machine sid.
        /// </summary>
        Task<bool> IsTrialLicenseUsed(string sid);

        #endregion

        #region Upgrade Management

        string GetLatestVersionNumber();
        DateTime? GetBuildDate(string version);
        DateTime GetCurrentBuildDate();

        long GetDatabaseVersionNumber();
        string GetDatabaseBuildDate();

        /// <summary>
        /// lastVersionNumber is compared against database versions, the same long type that
        /// GetDatabaseVersionNumber returns.
        /// </summary>
        ServerMachine[] GetServerMachinesWithDb(ServerMachine portal, long lastVersionNumber);

        /// <summary>
        /// Error logs are included by default. Pass false to skip them.
        /// </summary>
        ServerMachine[] GetServerMachines(ServerMachine portal, bool withErrorLog = true);

        void ForceStop();
        /// <summary>
        /// serverIds arrive as one string, not a list.
        /// </summary>
        void Upgrade(string serverIds, bool autoDisableMaintenance);

        TaskLogDetails[] GetLastUpdateLog();
        void DoUpgrade(int serverId, string serverName, string version);

        string GetIsSchedulerUpdating();
        /// <summary>
        /// The updating flag is a string, not a bool, and so are the similar maintenance flags
        /// below.
        /// </summary>
        int SetIsSchedulerUpdating(string isUpdated);
        
        /// <summary>
        /// Stores the scheduler's own pre-upgrade version on its first tick
        /// of an upgrade. Read back later so the completion email can
        /// distinguish a real upgrade (from != to) from a redeploy cycle
        /// (from == to), which would otherwise spam a success email after
        /// every scheduler restart.
        /// </summary>
        void SetSchedulerUpdateStartVersion(string version);
        /// <summary>
        /// Compare this with the current version to tell an upgrade from a redeploy.
        /// </summary>
        string GetSchedulerUpdateStartVersion();

        InstallerLogEntry GetInstallationLog(int serverId);
        
        bool CheckHasCryptoKeyForUpgrade();

        MaintenanceMode GetMaintenanceMode();

        /// <summary>
        /// This overload sets only the mode. The three-argument one also replaces the server
        /// snapshots.
        /// </summary>
        int SetMaintenanceMode(MaintenanceMode mode);

        /// <summary>
        /// Record the maintenance mode and, in the same transaction, replace
        /// the HostingUpgradingServers / HostingAffectedServers rows with the
        /// supplied server lists. Producing both rows atomically avoids the
        /// "mode read but snapshot mid-write" race that a two-call setter
        /// would have.
        /// </summary>
        int SetMaintenanceMode(MaintenanceMode mode,
            IReadOnlyList<ServerMachine> successServers,
            IReadOnlyList<ServerMachine> failedServers);

        bool GetVerboseServerCheck();
        void SetVerboseServerCheck(bool verbose);
        
        string GetIsMaintenanceAutoDisabled();
        int SetIsMaintenanceAutoDisabled(string isAutoDisabled);
        string GetNeedUpdateDashboard();
        int SetNeedUpdateDashboard(string needUpdate);
        int SetIsCompleteEmailSent(string isCompleteEmailSent);

        string GetIsCompleteEmailSent();
#endregion

        #region Proxy Settings functions
        ProxySettings GetProxySettings();
        int SetProxySettings(ProxySettings proxySettings);
        #endregion

        #region Master Key Management

        bool MasterKeyExists();

        bool IsMasterKeyEncryptedByServer();

        int SetSQLEncryptionConverted(int enable);


        /// <summary>
        /// password protects the new master key, and the same password is needed later by
        /// RestoreMasterKeyWithPassword.
        /// </summary>
        void CreateMasterKey(string password);
        void ConvertEncrypteds();
        
        void BackupMasterKey(string fileName, string password);

        /// <summary>
        /// Restoring from a file also sets a new recovery password.
        /// </summary>
        void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword);

        void RestoreMasterKeyWithPassword(string password);

        void ResetRecoveryPassword(string oldPassword, string newPassword);
        /// <summary>
        /// enable is an int flag. IsMoreFieldsEncrypted reads the state back.
        /// </summary>
        int SetMoreFieldsEncrypted(int enable);
        bool IsMoreFieldsEncrypted();
        /// <summary>
        /// IsEncryptMoreFieldsRunning reports whether this operation is still in progress.
        /// </summary>
        void EncryptMoreFields();
        
        #endregion
        
        bool AreAllPasswordsSalted();
        int GetPasswordHashLength();
        /// <summary>
        /// Changing the length affects how later hashes are produced. SaltAllPasswords processes
        /// the existing ones.
        /// </summary>
        int SetPasswordHashLength(int length);
        void SaltAllPasswords();
        
        #region Global Access Token Management

        /// <summary>
        /// Every optional argument defaults to null, so a call with only tokenType uses the
        /// implementation's defaults.
        /// </summary>
        GeneralAccessToken GenerateGeneralAccessToken(GeneralAccessTokenTypeEnum tokenType, Guid? accessTokenGuid = null, string tokenData = null, int? expirationHours = null);
        
        #endregion
        
        #region Passwords List PSOF
        
        /// <summary>
        /// When expirationHours is null, the implementation decides the lifetime.
        /// requiresAuthorization defaults to false.
        /// </summary>
        string GeneratePasswordsListAccessTokenLink(int userId, List<int> passwordsIds, string pageUrl, string sentToEmail, int? expirationHours = null, bool requiresAuthorization = false);

        int SendPasswordsListViewEmail(int userId, List<int> passwordsIds, string sentToEmail, int senderUserId,
            string pageUrl, bool requiresAuthorization, int? expirationHours = null);

        Task<byte[]> PressPasswordsListAccessTokenLink(string publicLink, string ipAddress);

        /// <summary>
        /// microsoftAuthSessionId is optional and only relevant for lists that require
        /// authorization.
        /// </summary>
        Task<PasswordsListViewModel> GetPasswordsList(string publicLink, string ipAddress, string microsoftAuthSessionId = null);

        bool IsPasswordsListRequiresAuthorization(string publicLink, string ipAddress);

        Task<string> PressShowPasswordButtonAccessTokenLink(string publicLink, int passwordId, string ipAddress, string microsoftAuthSessionId = null);
        
        #endregion

        RecaptchaSettings GetRecaptchaSettings();

        /// <summary>
        /// passwordBreachTolerance sets how many breach hits are accepted before the password
        /// counts as compromised.
        /// </summary>
        bool IsPasswordCompromised(string password, int passwordBreachTolerance);

        /// <summary>
        /// By the Try convention, password is meaningful only when this returns true.
        /// </summary>
        bool TryGetPasswordFromVault(string key, out string password);
        bool TrySavePasswordToVault(string key, string password);

        bool IsEncryptMoreFieldsRunning();
        string GetPartnerOrganizationInternal();
        AuditLogMigrationState GetAuditLogMigrationState();
        AuditLogMigrationLastRunInfo GetAuditLogMigrationLastRun();

        /// <summary>
        /// Idempotent push of the three SchedulerTask parameter rows that the
        /// scheduler's AuditLogMigrationTask needs (SuffixDbName, BatchSize,
        /// BatchPauseMs). SuffixDbName is not persisted anywhere else — the
        /// admin pastes it and clicks Dry Run / Start; this write makes the
        /// scheduler able to find it on its next tick (~1 min). Without this,
        /// the scheduler reads null, fails argument validation, marks the
        /// run ErrorLock, and any subsequent retry sees no active row →
        /// 'Run already in progress.' alert.
        /// </summary>
        void SyncAuditLogTaskParameters(string dbSuffix, int batchSize, int batchPauseMs);

        /// <summary>
        /// Takes the same three values as SyncAuditLogTaskParameters, which must have stored them
        /// before the scheduler picks up the run.
        /// </summary>
        int StartAuditLogMigration(string dbSuffix, int batchSize, int batchPauseMs);
    }
