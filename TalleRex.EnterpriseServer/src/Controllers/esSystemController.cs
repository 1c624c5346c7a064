/*
 * Exposes system-wide administration as POST endpoints under the esSystem route: settings, mail,
 * licensing, version and upgrade status, maintenance mode, master-key and field encryption, SMTP
 * authorization tokens, and audit-log migration. Nearly every action forwards its arguments
 * unchanged to the injected ISystemController or ISmtpSettingsController and returns that result.
 * The behaviour therefore lives in those services, and this class mainly fixes the route, the HTTP
 * verb and the peer-role permission each call needs. A few actions add their own logic: settings
 * reads pass through ForResponse to hide secrets when answering a request, and the account quota
 * endpoint checks package access through SecurityContext before forwarding. The server list also
 * receives the migration manager's last version, and the audit-log reads copy service results into
 * response DTOs. The class keeps no state between calls beyond its four injected dependencies.
 */
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.DataBase;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Core;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Base;
using TalleRex.Base.Access;
using Microsoft.AspNetCore.Http;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize covers every action, so each one needs an authenticated caller unless it opts out
    /// with AllowAnonymous, as GetMaintenanceMode does. With this route template the Controller
    /// suffix is dropped from the class name, so actions are reached at esSystem/ActionName.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSystemController : ControllerBase
    {
        /// <summary>
        /// Used only by GetServerMachines, to supply the last known version number.
        /// </summary>
        private readonly IMigrationManager _migrationManager;
        /// <summary>
        /// Backs almost every action; the methods forward to it with their arguments unchanged, and
        /// only a few adapt the result.
        /// </summary>
        private readonly ISystemController _systemController;
        /// <summary>
        /// Serves only the SMTP refresh-token, client-secret and authorization actions.
        /// </summary>
        private readonly ISmtpSettingsController _smtpSettingsController;
        /// <summary>
        /// Consulted only by GetAccountManagementQuotas, for the administrator and package-access
        /// check.
        /// </summary>
        private readonly SecurityContext _securityContext;
        
        /// <summary>
        /// All four dependencies are supplied by dependency injection and stored as they arrive;
        /// none are null-checked here.
        /// </summary>
        public esSystemController(
            ISystemController systemController,
            IMigrationManager migrationManager,
            ISmtpSettingsController smtpSettingsController,
            SecurityContext securityContext)
        {
            _systemController = systemController;
            _migrationManager = migrationManager;
            _smtpSettingsController = smtpSettingsController;
            _securityContext = securityContext;
        }

        // http://localhost/esSystem/GetSystemSettings
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public SystemSettings GetSystemSettings(string settingsName)
        {
            // The settings go through ForResponse so that secrets are hidden before the object is
            // serialized back to the caller.
            return ForResponse(_systemController.GetSystemSettings(settingsName));
        }

        /// <summary>
        /// Masks only when there is an object and the controller is serving an HTTP request. When
        /// HttpContext is null, as when this class is constructed and called directly rather than
        /// through the MVC pipeline, the settings come back unmasked. A null settings object is
        /// returned as null.
        /// </summary>
        private SystemSettings ForResponse(SystemSettings settings)
        {
            return settings != null && HttpContext != null ? settings.WithSecretsHidden() : settings;
        }

        // http://localhost/esSystem/CheckClientIpFilterSettings
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Enabled setting")]
        public bool CheckClientIpFilterSettings()
        {
            // Reads the raw settings directly instead of through ForResponse, because only a
            // boolean derived from them leaves this method.
            var clientIPFilterSettingsExcuted = _systemController.GetSystemSettings("ClientIPFilterSetting");
            // Missing settings or an empty ClientIPFilter value mean false. Otherwise bool.Parse
            // accepts only true or false, in any letter case, so a value of True gives true, while
            // any other text throws FormatException instead of returning false.
            return clientIPFilterSettingsExcuted != null && !string.IsNullOrEmpty(clientIPFilterSettingsExcuted["ClientIPFilter"]) 
                ? bool.Parse(clientIPFilterSettingsExcuted["ClientIPFilter"]) 
                : false;
        }

        // http://localhost/esSystem/GetSystemSettingsActive
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt)
        {
            // The decrypt flag is forwarded as given, but the result still passes through
            // ForResponse, so an HTTP caller asking for decrypted values gets the same masking as
            // GetSystemSettings.
            return ForResponse(_systemController.GetSystemSettingsActive(settingsName, decrypt));
        }

        /// <summary>
        /// UnrestrictedAccess means no peer-role permission is declared for this action, but the
        /// class-level Authorize still requires an authenticated caller. AiExposed marks this and
        /// several other actions, and the controller itself handles them no differently.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Enabled setting")]
        [AiExposed]
        public bool CheckIsTwilioEnabled()
        {
            return _systemController.CheckIsTwilioEnabled();
        }

        // http://localhost/esSystem/SetSystemSettings
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public int SetSystemSettings(string settingsName, SystemSettings settings)
        {
            // The incoming settings are handed on as received, with no masking or validation at
            // this layer, and the integer result code is returned unchanged.
            return _systemController.SetSystemSettings(settingsName, settings);
        }

        // http://localhost/esSystem/SendMail
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public int SendMail(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments)
        {
            // The sender, recipients and attachments pass through unchanged; sending requires
            // SystemSettings write permission rather than a mail-specific one.
            return _systemController.SendMail(from, to, subject, body, isHtml, attachments);
        }

        // http://localhost/esSystem/GetDefaultCountry
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Common settings")]
        public string GetDefaultCountry()
        {
            // The Common settings reads declare no peer permission, so any signed-in user can
            // fetch the default country, culture and language and the partner organization.
            return _systemController.GetDefaultCountry();
        }

        // http://localhost/esSystem/GetDefaultCulture
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Common settings")]
        [AiExposed]
        public string GetDefaultCulture()
        {
            return _systemController.GetDefaultCulture();
        }

        // http://localhost/esSystem/GetDefaultLanguage
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Common settings")]
        [AiExposed]
        public string GetDefaultLanguage()
        {
            return _systemController.GetDefaultLanguage();
        }

        // http://localhost/esSystem/GetPartnerOrganization
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Common settings")]
        [AiExposed]
        public string GetPartnerOrganization()
        {
            return _systemController.GetPartnerOrganization();
        }

        // http://localhost/esSystem/GetIsAllowResellerToCreateCustomPlans
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CreatingResellerSpace, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.EditingHostingPlans, RoleAccessType.Read)]
        public bool? GetIsAllowResellerToCreateCustomPlans()
        {
            // The nullable result is returned as it is, so a null from the system controller
            // reaches the client as null rather than as false.
            return _systemController.GetIsAllowResellerToCreateCustomPlans();
        }

        // http://localhost/esSystem/GetIsAllowResellerToEditTemplates
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.CreatingResellerSpace, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.EditingHostingPlans, RoleAccessType.Read)]
        public bool GetIsAllowResellerToEditTemplates()
        {
            return _systemController.GetIsAllowResellerToEditTemplates();
        }

        // http://localhost/esSystem/SendPasswordsListViewEmail
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.GroupExchangeAccess, RoleAccessType.Read)]
        public int SendPasswordsListViewEmail(
            [PeerRolesSecurity.ParameterAttributes.UserId]
            int userId, List<int> passwordsIds, string sentToEmail, int senderUserId, string pageUrl,
            bool requiresAuthorization, int? expirationHours = null)
        {
            // userId is the only argument tagged with the UserId parameter attribute.
            // senderUserId, the password ids and the optional expirationHours, which defaults to
            // null, are forwarded without such tagging.
            return _systemController.SendPasswordsListViewEmail(userId, passwordsIds, sentToEmail, senderUserId, pageUrl,
                requiresAuthorization, expirationHours);
        }

        // http://localhost/esSystem/GetQuotas
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Read)]
        [AiExposed]
        public List<QuotaInfo> GetQuotas()
        {
            // The service's list is returned directly; unlike GetAccountManagementQuotas, no
            // package-level access check is made here.
            return _systemController.GetQuotas();
        }

        // http://localhost/esSystem/GetAccountManagementQuotas
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Read)]
        [PeerRolesSecurity.Access(PeerPerm.EditingUsers, RoleAccessType.Read)]
        [AiExposed]
        public List<QuotaInfo> GetAccountManagementQuotas(int? packageId = null)
        {
            // A null packageId compares as not greater than zero, so null, zero and negative ids
            // skip this check and are forwarded. For a positive id, administrators pass at once
            // and other callers must have access to the package. For example, packageId 5
            // requested by a non-administrator without access to package 5 stops here.
            if (packageId > 0 && !_securityContext.IsAdministrator && !_securityContext.HasAccessToPackage(packageId.Value))
            {
                // Denial returns an empty list rather than an error, so the caller cannot tell a
                // refused package from one that has no quotas.
                return new List<QuotaInfo>();
            }

            return _systemController.GetAccountManagementQuotas(packageId);
        }

        // http://localhost/esSystem/GetCurrentLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Read)]
        public string GetCurrentLicense()
        {
            return _systemController.GetCurrentLicense();
        }

        // http://localhost/esSystem/GetCurrentSystemLicense
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("It returns sensitive information only for Admin")]
        public Base.Licensing.LicenseFile GetCurrentSystemLicense()
        {
            // No peer permission is checked, and the controller returns the license object without
            // filtering it, so any limiting by role is left to the system controller call.
            return _systemController.GetCurrentSystemLicense();
        }

        // http://localhost/esSystem/GetMachineSID
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public string GetMachineSID()
        {
            return _systemController.GetMachineSID();
        }

        // http://localhost/esSystem/SetLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        public int SetLicense([FromBody] string licenseXml)
        {
            // FromBody binds the license XML from the raw request body; VerifyLicense binds its
            // XML the same way.
            return _systemController.SetLicense(licenseXml);
        }

        // http://localhost/esSystem/DeleteLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Delete)]
        public int DeleteLicense()
        {
            string licenseString = "";
            // Deletion reuses SetLicense with an empty string and returns its result code, but it
            // is gated by Delete access instead of Write.
            return _systemController.SetLicense(licenseString);
        }

        // http://localhost/esSystem/GetLicenseCommonSettings
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Read)]
        public Base.System.LicenseCommonSettings GetLicenseCommonSettings()
        {
            return _systemController.GetLicenseCommonSettings();
        }

        // http://server/esSystem/SetLicenseCommonSettings
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        public int SetLicenseCommonSettings(Base.System.LicenseCommonSettings commonSettings)
        {
            return _systemController.SetLicenseCommonSettings(commonSettings);
        }

        // http://localhost/esSystem/VerifyLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Read)]
        public int VerifyLicense([FromBody] string licenseXml)
        {
            // Needs only read access, whereas SetLicense with the same kind of body needs write
            // access.
            return _systemController.VerifyLicense(licenseXml);
        }

        // http://localhost/esSystem/RequestFreeLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        public Task<string> RequestFreeLicense(Base.Licensing.LicenseFile licenseFile)
        {
            // The task is returned without awaiting it; ASP.NET Core awaits it and sends the
            // resulting string, and any exception surfaces at that point.
            return _systemController.RequestFreeLicense(licenseFile);
        }

        // http://localhost/esSystem/RequestPremiumLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        public Task<string> RequestPremiumLicense(Base.Licensing.LicenseFile licenseFile)
        {
            return _systemController.RequestPremiumLicense(licenseFile);
        }

        // http://localhost/esSystem/UpdateLicense
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        public Task<string> UpdateLicense()
        {
            return _systemController.UpdateLicense();
        }

        //  /esSystem/GetExisted
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        [AiExposed]
        public Task<string> GetExisted()
        {
            return _systemController.GetExisted();
        }

        //  /esSystem/GetBillingUrl
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        [AiExposed]
        public async Task<string> GetBillingUrl(string sid)
        {
            // Awaiting here and returning the value has the same effect for the client as
            // returning the task directly, as GetExisted does.
            return await _systemController.GetBillingUrl(sid);
        }

        //  /esSystem/GetDefaultFreeTemplate
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        [AiExposed]
        public async Task<string> GetDefaultFreeTemplate()
        {
            return await _systemController.GetDefaultFreeTemplate();
        }

        //  /esSystem/IsTrialLicenseUsed
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.EditingResellerSpace, RoleAccessType.Write)]
        [AiExposed]
        public async Task<bool> IsTrialLicenseUsed(string sid)
        {
            return await _systemController.IsTrialLicenseUsed(sid);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public string GetLatestVersionNumber()
        {
            return _systemController.GetLatestVersionNumber();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool AnyComponentDifferentVersion()
        {
            return _systemController.AnyComponentDifferentVersion();
        }

        /// <summary>
        /// Returns build date for the specified component
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public DateTime? GetBuildDate(string version)
        {
            // The version is forwarded as the identifier to look up, and a null build date reaches
            // the caller as null.
            return _systemController.GetBuildDate(version);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public string GetDatabaseVersionNumber()
        {
            // The service value is converted with ToString, so the client always receives the
            // database version as text.
            return _systemController.GetDatabaseVersionNumber().ToString();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public DateTime GetCurrentBuildDate()
        {
            return _systemController.GetCurrentBuildDate();
        }

        /// <summary>
        /// Returns list of server machines
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public ServerMachine[] GetServerMachines(ServerMachine portal)
        {
            // GetServerMachinesWithDb receives the migration manager's last version number
            // alongside the portal machine sent by the caller.
            return _systemController.GetServerMachinesWithDb(portal, _migrationManager.GetLastVersionNumber());
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void Upgrade(string serverIds, bool autoDisableMaintenance)
        {
            // serverIds arrives as a single string and is handed on as it is; its format is
            // interpreted by the system controller.
            _systemController.Upgrade(serverIds, autoDisableMaintenance);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void ForceStop()
        {
            // Like the other void actions, this returns no result code, so the caller sees only
            // success or an error response.
            _systemController.ForceStop();
        }
       
        /// <summary>
        /// Returns last update log
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public TaskLogDetails[] GetLastUpdateLog()
        {
            return _systemController.GetLastUpdateLog();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public InstallerLogEntry GetInstallationLog(int serverId)
        {
            return _systemController.GetInstallationLog(serverId);
        }

        /// <summary>
        /// AllowAnonymous lifts the class-level Authorize for this action alone, and
        /// AnonymousAccess marks it the same way for the peer-role layer, so the maintenance status
        /// can be read before sign-in.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        [PeerRolesSecurity.AnonymousAccess]
        [AiExposed]
        public MaintenanceMode GetMaintenanceMode()
        {
            return _systemController.GetMaintenanceMode();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public int SetMaintenanceMode(MaintenanceMode mode)
        {
            // Stores the given mode and returns the service's integer result unchanged.
            return _systemController.SetMaintenanceMode(mode);
        }

        /// <summary>
        /// Returns verbose server check
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool GetVerboseServerCheck()
        {
            return _systemController.GetVerboseServerCheck();
        }

        /// <summary>
        /// Sets verbose server check
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void SetVerboseServerCheck(bool verbose)
        {
            _systemController.SetVerboseServerCheck(verbose);
        }

        /// <summary>
        /// Returns needed update dashboard
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public string GetNeedUpdateDashboard()
        {
            return _systemController.GetNeedUpdateDashboard();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public int SetNeedUpdateDashboard(string needUpdate)
        {
            return _systemController.SetNeedUpdateDashboard(needUpdate);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool CheckHasCryptoKeyForUpgrade()
        {
            return _systemController.CheckHasCryptoKeyForUpgrade();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public ProxySettings GetProxySettings()
        {
            return _systemController.GetProxySettings();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public int SetProxySettings(ProxySettings proxySettings)
        {
            return _systemController.SetProxySettings(proxySettings);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool MasterKeyExists()
        {
            return _systemController.MasterKeyExists();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool IsMasterKeyEncryptedByServer()
        {
            return _systemController.IsMasterKeyEncryptedByServer();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool IsSQLEncryptionConverted()
        {
            return _systemController.IsSQLEncryptionConverted();
        }

        /// <summary>
        /// This is the only action in the class that asks for Setup access rather than Read, Write
        /// or Delete.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Setup)]
        public void CreateMasterKey(string password)
        {
            _systemController.CreateMasterKey(password);
        }
        
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void ConvertEncrypteds()
        {
            _systemController.ConvertEncrypteds();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void BackupMasterKey(string fileName, string password)
        {
            _systemController.BackupMasterKey(fileName, password);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            _systemController.RestoreMasterKey(fileName, decryptPassword, newRecoveryPassword);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void RestoreMasterKeyWithPassword(string password)
        {
            _systemController.RestoreMasterKeyWithPassword(password);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            _systemController.ResetRecoveryPassword(oldPassword, newPassword);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool IsMoreFieldsEncrypted()
        {
            return _systemController.IsMoreFieldsEncrypted();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void EncryptMoreFields()
        {
            _systemController.EncryptMoreFields();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public bool IsEncryptMoreFieldsRunning()
        {
            return _systemController.IsEncryptMoreFieldsRunning();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool AreAllPasswordsSalted()
        {
            return _systemController.AreAllPasswordsSalted();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void SaltAllPasswords()
        {
            _systemController.SaltAllPasswords();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool HasSmtpRefreshToken()
        {
            // Reports only whether a refresh token exists; the token itself is never returned.
            return !string.IsNullOrEmpty(_smtpSettingsController.GetRefreshToken());
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void SaveSmtpRefreshToken(string accountName, string refreshToken)
        {
            _smtpSettingsController.SaveRefreshToken(accountName, refreshToken);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public async Task<bool> CheckSmtpRefreshToken()
        {
            return await _smtpSettingsController.CheckRefreshToken();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void SaveSmtpClientSecret(string secret, string clientId)
        {
            // The secret comes before the client id both in this action and in the service call,
            // so the two arguments keep the same order.
            _smtpSettingsController.SaveAppClientSecret(secret, clientId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public bool HasSmtpClientSecret()
        {
            // As with HasSmtpRefreshToken, only the presence of the secret is exposed, never its
            // value.
            return !string.IsNullOrEmpty(_smtpSettingsController.GetAppClientSecret());
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public async Task<bool> CompleteSmtpAuthorization(string authorizationCode, string redirectUri)
        {
            // Passes the authorization code and redirect URI to the SMTP settings service to
            // complete authorization, and returns its success flag.
            return await _smtpSettingsController.CompleteAuthorization(authorizationCode, redirectUri);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public Base.Log.AuditLogMigrationStateDto GetAuditLogMigrationState()
        {
            // The state is dereferenced without a null check, so the system controller must return
            // an object.
            var s = _systemController.GetAuditLogMigrationState();
            // Fields are copied one by one into the response DTO, so a field added to the state
            // type reaches clients only once it is also mapped here.
            return new Base.Log.AuditLogMigrationStateDto
            {
                State = s.State,
                AuditLogDbName = s.AuditLogDbName,
                LastCopiedAuditLogId = s.LastCopiedAuditLogId,
                AuditLogRowsRemaining = s.AuditLogRowsRemaining,
                StartedUtc = s.StartedUtc,
                CompletedUtc = s.CompletedUtc,
                LastErrorUtc = s.LastErrorUtc,
                LastErrorMessage = s.LastErrorMessage
            };
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Read)]
        public Base.Log.AuditLogMigrationLastRunInfoDto GetAuditLogMigrationLastRun()
        {
            // Like the migration state above, the last-run record is used without a null check.
            var d = _systemController.GetAuditLogMigrationLastRun();
            // Only Id, StartDate and SeverityId are copied, so any other data on the last-run
            // record stays on the server.
            return new Base.Log.AuditLogMigrationLastRunInfoDto
            {
                Id = d.Id,
                StartDate = d.StartDate,
                SeverityId = d.SeverityId
            };
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public void SyncAuditLogTaskParameters(string dbSuffix, int batchSize, int batchPauseMs)
        {
            // Takes the same three parameters as StartAuditLogMigration but returns no result
            // code.
            _systemController.SyncAuditLogTaskParameters(dbSuffix, batchSize, batchPauseMs);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.SystemSettings, RoleAccessType.Write)]
        public int StartAuditLogMigration(string dbSuffix, int batchSize, int batchPauseMs)
        {
            // Returns the integer produced by the system controller unchanged.
            return _systemController.StartAuditLogMigration(dbSuffix, batchSize, batchPauseMs);
        }
    }
}
