/*
 * Serves as the server-side entry point for system-wide configuration and operations. It reads and
 * writes named settings sets stored as property rows, encrypting secret-like properties on write
 * and decrypting them on read, and keeps proxy, maintenance, scheduler and security state in that
 * same store. It reports and drives server updates: remote servers and WebDAV Portal instances are
 * merged into one machine list, with WebDAV instances given negative ids, and each update is
 * polled once a minute until the version changes or a 15-minute timeout passes. Crypto calls go to
 * the security data provider, and the class passes itself as the crypto controller to CryptoUtils.
 * Password-sharing links are created with random paths, mailed, and later resolved by checking
 * authorization, expiry and membership before any value is revealed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Configuration;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Base.OS;
using TalleRex.Base.Utilities;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Core;
using TalleRex.Providers.Base.OS;
using NodaTime;
using SystemSettings = TalleRex.EnterpriseServer.Base.System.SystemSettings;

using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using Utils = TalleRex.Providers.Base.Common.Utils;

namespace TalleRex.EnterpriseServer.Code.System
{
    public partial class SystemController : ISystemController, ICryptoController
    {
        /// <summary>
        /// Collaborators are injected once; those wrapped in Defer are reached through .Value only
        /// inside the methods that use them, and the constructor never reads .Value.
        /// </summary>
        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly IDataProvider _dataProvider;
        private readonly Defer<ILicensingHelper> _licensingHelper;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly IMemoryCache _memoryCache;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IPasswordsController> _passwordsController;
        private readonly SecurityDataProvider _securityDataProvider;
        private readonly IDbContextFactory _dbContextFactory;
        /// <summary>
        /// A separate ICryptoController, used only by IsSQLEncryptionConverted; the other crypto
        /// methods here use _securityDataProvider or pass this instance itself to CryptoUtils.
        /// </summary>
        private readonly ICryptoController _cryptoController;
        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<ITaskController> _taskController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IPasswordsLogController> _passwordsLogController;
        private readonly Defer<IAuthController> _authController;
        private readonly Defer<IPublicLinksController> _publicLinksController;
        private readonly Defer<IAuditLogController> _auditLogController;

        /// <summary>
        /// Clock used by GetLastAuditLog to build its search window; the other time-based code in
        /// the class reads the system time directly.
        /// </summary>
        private readonly IClock _clock;

        /// <summary>
        /// Name given to the single component of each WebDAV Portal machine built in
        /// ProbeWebDavPortalInstance.
        /// </summary>
        private const string WebDavPortalComponentName = "WebDAV Portal";

        /// <summary>
        /// Only stores the dependencies; no argument is checked for null here, so a missing one
        /// surfaces at its first use.
        /// </summary>
        public SystemController(
            ApiEnviromentHelper apiEnviromentHelper,
            SecurityContext securityContext,
            Defer<IUserController> userController,
            Defer<ISchedulerController> schedulerController,
            Defer<IOrganizationController> organizationController,
            Defer<IServerController> serverController,
            Defer<ITaskController> taskController,
            IMemoryCache memoryCache,
            Defer<ILicensingHelper> licensingHelper,
            ITaskManager taskManager,
            Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider,
            Defer<IPackageController> packageController,
            Defer<IPasswordsController> passwordsController,
            SecurityDataProvider securityDataProvider,
            IDbContextFactory dbContextFactory,
            ICryptoController cryptoController,
            Defer<IPasswordsLogController> passwordsLogController,
            Defer<IAuthController> authController,
            Defer<IPublicLinksController> publicLinksController,
            Defer<IAuditLogController> auditLogController,
            IClock clock)
        {
            _memoryCache = memoryCache;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _mailHelper = mailHelper;
            _securityContext = securityContext;
            _userController = userController;
            _schedulerController = schedulerController;
            _organizationController = organizationController;
            _serverController = serverController;
            _taskController = taskController;
            _licensingHelper = licensingHelper;
            _taskManager = taskManager;
            _packageController = packageController;
            _passwordsController = passwordsController;
            _securityDataProvider = securityDataProvider;
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
            _passwordsLogController = passwordsLogController;
            _authController = authController;
            _publicLinksController = publicLinksController;
            _auditLogController = auditLogController;
            _clock = clock;
        }

        private readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        #region SystemSettings

        /// <summary>
        /// Equivalent to GetSystemSettingsInternal with decryption requested, and with no account
        /// check.
        /// </summary>
        public SystemSettings GetSystemSettings(string settingsName)
        {
            return GetSystemSettingsInternal(settingsName, true);
        }

        /// <summary>
        /// Builds RecaptchaSettings from the "RecaptchaSettings" set, falling back key by key to
        /// disabled, empty keys, 3 attempts and 2 minutes. Both key properties are decrypted on
        /// read whatever the decrypt flag is (see IsDecryptingRequired).
        /// </summary>
        public RecaptchaSettings GetRecaptchaSettings()
        {
            var recaptchaSettings = GetSystemSettings("RecaptchaSettings");
            var result = new RecaptchaSettings();
            if (recaptchaSettings == null)
                return result;
            // The stored property names use the spelling "Rechaptcha"; these strings must stay in
            // step with the names the rows are saved under, or the defaults are returned.
            result.Enable = recaptchaSettings.GetValueOrDefault<bool>("RechaptchaEnable", false);
            result.PublicKey = recaptchaSettings.GetValueOrDefault<string>("RechaptchaPublicKey", "");
            result.PrivateKey = recaptchaSettings.GetValueOrDefault<string>("RechaptchaPrivateKey", "");
            result.AttempsCount = recaptchaSettings.GetValueOrDefault<int>("RechaptchaAttemptsCount", 3);
            result.RememberMinutes = recaptchaSettings.GetValueOrDefault<int>("RechaptchaRememberMinutes", 2);
            return result;
        }

        /// <summary>
        /// Returns null instead of settings when the current account fails the IsActive demand,
        /// which shows as a negative check result; otherwise it passes the caller's decrypt flag
        /// on.
        /// </summary>
        public SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.IsActive);
            if (accountCheck < 0)
            {
                return null;
            }
            return GetSystemSettingsInternal(settingsName, decrypt);
        }

        /// <summary>
        /// Reads every row of one settings set untracked, so overwriting record.PropertyValue with
        /// decrypted text changes only the in-memory copy and never the database. Properties that
        /// need decryption but fail it are listed in UnreadableKeys; the loaded object, including
        /// that list, is what SetSystemSettings hands to KeepsUnreadableSecret.
        /// </summary>
        public SystemSettings GetSystemSettingsInternal(string settingsName, bool decryptPassword)
        {
            var settings = new SystemSettings();

            // read from database
            using var db = _dbContextFactory.Create();
            var records = db.SystemSettings
                .AsNoTracking()
                .Where(s => s.SettingsName == settingsName)
                .ToArray();

            foreach (var record in records)
            {
                // Null values skip decryption entirely; decryptPassword only gates some of the
                // rules, see IsDecryptingRequired.
                if (record.PropertyValue != null && IsDecryptingRequired(record.SettingsName, record.PropertyName, decryptPassword))
                {
                    // Properties in EncryptedSince18056 use DecryptOrPlain: a null result for a
                    // non-empty stored value marks the key unreadable, while an empty stored value
                    // that yields null is not flagged.
                    if (IsEncryptedSince18056(record.SettingsName, record.PropertyName))
                    {
                        string decoded = CryptoUtils.DecryptOrPlain(record.PropertyValue, this);
                        if (decoded == null && !String.IsNullOrEmpty(record.PropertyValue))
                            settings.UnreadableKeys.Add(record.PropertyName);

                        record.PropertyValue = decoded;
                    }
                    else
                    {
                        // All other secret properties go through TryDecryptStored; a false return
                        // flags the key, and whatever it wrote to decoded still replaces the
                        // stored value.
                        if (!CryptoUtils.TryDecryptStored(record.PropertyValue, this, out var decoded))
                            settings.UnreadableKeys.Add(record.PropertyName);

                        record.PropertyValue = decoded;
                    }
                }

                // The plain or decrypted value is stored under the property name; a failed
                // decryption can leave null here.
                settings[record.PropertyName] = record.PropertyValue;
            }
            return settings;
        }

        /// <summary>
        /// Decides whether a stored property is decrypted on read. The parameter named isEncrypted
        /// receives the caller's decrypt flag: properties whose name contains "password" in any
        /// case (e.g. "SmtpPassword") and code-encrypted properties are decrypted only when it is
        /// true, while the two recaptcha keys and the two Twilio credentials are decrypted whatever
        /// its value.
        /// </summary>
        private static bool IsDecryptingRequired(string settingsName, string propertyName, bool isEncrypted)
        {
            if (propertyName.Contains("password", StringComparison.InvariantCultureIgnoreCase) && isEncrypted)
            {
                return true;
            }

            if (propertyName.Equals("RechaptchaPrivateKey", StringComparison.InvariantCultureIgnoreCase) &&
                settingsName.Equals("RecaptchaSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (propertyName.Equals("RechaptchaPublicKey", StringComparison.InvariantCultureIgnoreCase) &&
                settingsName.Equals("RecaptchaSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (propertyName.Equals("TwilioAccountSid", StringComparison.InvariantCultureIgnoreCase) &&
                settingsName.Equals("TwilioSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (propertyName.Equals("TwilioAuthToken", StringComparison.InvariantCultureIgnoreCase) &&
                settingsName.Equals("TwilioSettings", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (IsEncryptedByCode(settingsName, propertyName) && isEncrypted)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for the Teams client secret and every pair in EncryptedSince18056;
        /// SetSystemSettings encrypts these on write and IsDecryptingRequired decrypts them on read
        /// when asked. Both names are compared ignoring case.
        /// </summary>
        internal static bool IsEncryptedByCode(string settingsName, string propertyName)
        {
            if (String.Equals(settingsName, "TeamsMeetingsSettings", StringComparison.OrdinalIgnoreCase) &&
                String.Equals(propertyName, "TeamsMeetingsClientSecret", StringComparison.OrdinalIgnoreCase))
                return true;

            return IsEncryptedSince18056(settingsName, propertyName);
        }

        /// <summary>
        /// Settings set and property pairs that are encrypted on write and, on read, decoded with
        /// DecryptOrPlain rather than TryDecryptStored.
        /// </summary>
        internal static readonly (string Settings, string Property)[] EncryptedSince18056 =
        [
            ("TelemetrySettings", "InternalApiKey"),
            ("TelemetrySettings", "TokenSecret"),
            ("TelemetryTokenSigning", "SigningPrivateKey"),
            ("SmtpSettings", SystemSettings.SmtpSendGridApiKey),
            ("SmtpSettings", SystemSettings.SmtpAppClientSecret),
            ("WebdavPortalSettings", "WebdavWOPICryptoKey"),
        ];

        /// <summary>
        /// Linear, case-insensitive match on both halves; a property that matches only the settings
        /// name or only the property name does not count.
        /// </summary>
        internal static bool IsEncryptedSince18056(string settingsName, string propertyName) =>
            EncryptedSince18056.Any(key =>
                String.Equals(key.Settings, settingsName, StringComparison.OrdinalIgnoreCase) &&
                String.Equals(key.Property, propertyName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Saves a whole settings set as XML. When WantsExistingSecrets is true it first loads the
        /// decrypted stored set: a non-empty result from KeptSecretsWithChangedTarget returns -3951
        /// and KeepsUnreadableSecret returns -3950, both before anything is written; only after
        /// both checks does KeepExistingSecrets copy stored values in. Returns 0 once the XML is
        /// handed to the data provider.
        /// </summary>
        public int SetSystemSettings(string settingsName, SystemSettings settings)
        {
            // keep the stored secrets the caller did not send again
            if (settings.WantsExistingSecrets())
            {
                var existing = GetSystemSettingsInternal(settingsName, true);
                var changedTarget = settings.KeptSecretsWithChangedTarget(existing);

                if (changedTarget.Length > 0)
                    return -3951;

                if (settings.KeepsUnreadableSecret(existing))
                    return -3950;

                settings.KeepExistingSecrets(existing);
            }

            // Builds a properties element holding property elements with name and value
            // attributes, e.g. <properties><property name="Mode" value="Disabled"/></properties>;
            // only root.OuterXml leaves this method.
            var doc = new XmlDocument();

            var root = doc.CreateElement("properties");
            foreach (string[] pair in settings.SettingsArray)
            {
                string name = pair[0];
                string value = pair[1];

                // encrypt password values
                if (name.ToLower().IndexOf("password") != -1 || IsEncryptedByCode(settingsName, name))
                    value = CryptoUtils.Encrypt(value, this);

                XmlElement prop = doc.CreateElement("property");
                prop.SetAttribute("name", name);
                prop.SetAttribute("value", value);

                root.AppendChild(prop);
            }

            _dataProvider.SetSystemSettings(settingsName, root.OuterXml);
            return 0;
        }

        /// <summary>
        /// Writes one property through the data provider after a NotDemo check, returning the
        /// negative check code when that fails; this path applies no encryption of its own.
        /// </summary>
        public int SetSystemSetting(string settingsName, string propertyName, string value, int? valueInt = null)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            _dataProvider.SetSystemSetting(settingsName, propertyName, value, valueInt);
            return 0;
        }

        /// <summary>
        /// Setup mode counts as on when the SetupSettings set holds any non-empty EnabledSCPA
        /// value; the value itself is not interpreted.
        /// </summary>
        public bool GetSystemSetupMode()
        {
            var settings = GetSystemSettings("SetupSettings");
            string enabledSCPA = settings["EnabledSCPA"];
            return !string.IsNullOrEmpty(enabledSCPA);
        }

        /// <summary>
        /// Reports whether the components of the machines that can receive updates disagree on
        /// Description. Each component is compared with the previous one, e.g. "2.1", "2.1", "2.2"
        /// returns true at the third; no components or a single one give false. Machines marked
        /// UpdateUnavailable are skipped, and the quiet machine lookup writes no log.
        /// </summary>
        public bool AnyComponentDifferentVersion()
        {
            ServerMachine[] machines = GetServerMachines(null, false);
            string lastVersion = null;
            foreach (ServerComponent sc in machines.Where(o => o.UpdateUnavailable == false).SelectMany(o => o.Components))
            {
                if (lastVersion != null)
                {
                    if (lastVersion != sc.Description)
                        return true;
                }
                lastVersion = sc.Description;
            }

            return false;
        }

        /// <summary>
        /// Twilio counts as enabled only when the account is active and SID, token and sender
        /// number are all non-empty. Passing false still decrypts SID and token, because
        /// IsDecryptingRequired decrypts those two whatever the flag.
        /// </summary>
        public bool CheckIsTwilioEnabled()
        {
            var twilioSettings = GetSystemSettingsActive("TwilioSettings", false);

            return twilioSettings != null
                   && !string.IsNullOrEmpty(twilioSettings.GetValueOrDefault("TwilioAccountSid", string.Empty))
                   && !string.IsNullOrEmpty(twilioSettings.GetValueOrDefault("TwilioAuthToken", string.Empty))
                   && !string.IsNullOrEmpty(twilioSettings.GetValueOrDefault("TwilioPhoneFrom", string.Empty));
        }


        #endregion

        #region SMTP Server

        /// <summary>
        /// Sends one message under a SYSTEM/SEND_MAIL task; the logged variables leave out the
        /// body. Each attachment is wrapped in a MemoryStream over its bytes, and the mail helper's
        /// result code is returned unchanged.
        /// </summary>
        public int SendMail(string from, string to, string subject, string body,
            bool isHtml, EmailAttachment[] attachments)
        {
            using (_taskManager.StartTask("SYSTEM", "SEND_MAIL"))
            {
                LogExtension.WriteVariables(new { from, to, subject, isHtml }, _taskManager, "");

                Attachment[] atts = null;
                if (attachments != null)
                {
                    atts = attachments.Select(a => new Attachment(new MemoryStream(a.Bytes), a.Name, a.Type)).ToArray();
                }

                return _mailHelper.Value.SendMessage(from, to, "", subject, body, null, MailPriority.Normal, isHtml,
                    atts, null, null, null);
            }
        }

        #endregion

        #region Server settings

        /// <summary>
        /// Country, culture and language are each read by property name alone through the data
        /// provider, without loading a settings set.
        /// </summary>
        public string GetDefaultCountry()
        {
            return _dataProvider.GetSystemSettingValueByPropertyName("Country");
        }

        public string GetDefaultCulture()
        {
            return _dataProvider.GetSystemSettingValueByPropertyName("Culture");
        }        
        
        public string GetDefaultLanguage()
        {
            return _dataProvider.GetSystemSettingValueByPropertyName("Language");
        }        

        /// <summary>
        /// Both partner organization getters read the same decrypted PartnerOrgSettings set; a
        /// missing PartnerOrgId yields an empty string.
        /// </summary>
        public string GetPartnerOrganization()
        {
            return GetSystemSettings("PartnerOrgSettings")?.GetValueOrDefault("PartnerOrgId", string.Empty);
        }

        public string GetPartnerOrganizationInternal()
        {
            return GetSystemSettingsInternal("PartnerOrgSettings", true)?.GetValueOrDefault("PartnerOrgId", string.Empty);
        }

        /// <summary>
        /// Passes the stored AllowResellerToCreateCustomPlans text to ParseBool with true as its
        /// second argument.
        /// </summary>
        public bool? GetIsAllowResellerToCreateCustomPlans()
        {
            var resellerSettings = GetSystemSettingsInternal("ResellerSettings", true);
            return resellerSettings == null ? null : Utils.ParseBool(resellerSettings["AllowResellerToCreateCustomPlans"], true);
        }

        /// <summary>
        /// Same parsing for AllowResellerToEditTemplate, returned as a plain bool.
        /// </summary>
        public bool GetIsAllowResellerToEditTemplates()
        {
            var resellerSettings = GetSystemSettingsInternal("ResellerSettings", true);
            return resellerSettings != null && Utils.ParseBool(resellerSettings["AllowResellerToEditTemplate"], true);
        }

        #endregion

        #region Password Policy

        /// <summary>
        /// Checks a password against the breach database only when the admin policy names a
        /// connection string; a missing string or any exception reads as not compromised. The
        /// exception is logged in a SYSTEM task of its own.
        /// </summary>
        public bool IsPasswordCompromised(string password, int passwordBreachTolerance)
        {
            try
            {
                // The connection string is cached under a fixed key with a 60-second sliding
                // expiry; an empty value is cached too, so a newly saved string is seen only after
                // the entry has gone unread for 60 seconds.
                var connectionString = _memoryCache.GetOrCreate("ConnectionStringToPwnedPasswordsDatabase", ent =>
                {
                    ent.SetSlidingExpiration(TimeSpan.FromSeconds(60));
                    return _userController.Value.GetUserSettings(SecurityContext.AdminId, UserSettings.TalleRex_POLICY)["ConnectionStringToPwnedPasswordsDatabase"];
                });
                if (string.IsNullOrEmpty(connectionString))
                {
                    return false;
                }
                return _dataProvider.IsPasswordCompromised(connectionString, password, passwordBreachTolerance);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "IsPasswordCompromised"))
                {
                    _taskManager.WriteError(ex);
                    // no need to rethrow exception as it's logged
                    return false;
                }
            }
        }

        #endregion

        #region QuotaReports

        /// <summary>
        /// Fills QuotaInfo objects from the DataSet the data provider returns, mapped by
        /// ObjectUtils.FillCollectionFromDataSet.
        /// </summary>
        public List<QuotaInfo> GetQuotas()
        {
            var listQuotas = new List<QuotaInfo>();

            ObjectUtils.FillCollectionFromDataSet(listQuotas, _dataProvider.GetQuotas());

            return listQuotas;
        }

        /// <summary>
        /// Same mapping for account-management quotas; a null packageId is passed on as is.
        /// </summary>
        public List<QuotaInfo> GetAccountManagementQuotas(int? packageId = null)
        {
            var listQuotas = new List<QuotaInfo>();

            ObjectUtils.FillCollectionFromDataSet(listQuotas, _dataProvider.GetAccountManagementQuotas(packageId));

            return listQuotas;
        }

        #endregion

        #region License

        /// <summary>
        /// Raw license text held by the licensing helper.
        /// </summary>
        public string GetCurrentLicense()
        {
            return _licensingHelper.Value.GetCurrentLicense();
        }

        /// <summary>
        /// Parses the current license; administrators get the full object, everyone else a new one
        /// carrying only Id, CreatedDate and ExpirationDate. No license text returns null.
        /// </summary>
        public LicenseFile GetCurrentSystemLicense()
        {
            var licenseText = _licensingHelper.Value.GetCurrentLicense();

            if (licenseText == null)
            {
                return null;
            }

            var license = LicenseManager.GetLicenseFromString(licenseText);

            if (_securityContext.User.IsInRole("Administrator"))
            {
                return license;
            }

            return new LicenseFile
            {
                Id = license.Id,
                CreatedDate = license.CreatedDate,
                ExpirationDate = license.ExpirationDate
            };
        }

        /// <summary>
        /// SID of this machine as computed by LicenseManager; GetExisted sends it to look up a
        /// license.
        /// </summary>
        public string GetMachineSID()
        {
            return LicenseManager.GetComputerSid();
        }

        /// <summary>
        /// Demo accounts get the negative check code back instead of a license change.
        /// </summary>
        public int SetLicense(string licenseXml)
        {
            int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
            if (accountCheck < 0) return accountCheck;

            return _licensingHelper.Value.SetLicense(licenseXml);
        }

        public LicenseCommonSettings GetLicenseCommonSettings()
        {
            return _licensingHelper.Value.GetLicenseCommonSettings();
        }

        public int SetLicenseCommonSettings(LicenseCommonSettings commonSettings)
        {
            return _licensingHelper.Value.SetLicenseCommonSettings(commonSettings);
        }

        public int VerifyLicense(string licenseXml)
        {
            return _licensingHelper.Value.VerifyLicense(licenseXml);
        }

        /// <summary>
        /// The free, premium, existing, template and trial requests each load the current proxy
        /// settings and pass them to the helper's outbound call.
        /// </summary>
        public Task<string> RequestFreeLicense(LicenseFile licenseFile)
        {
            var proxySettings = this.GetProxySettings();
            return _licensingHelper.Value.RequestFreeLicenseAsync(licenseFile, proxySettings);
        }

        public async Task<string> RequestPremiumLicense(LicenseFile licenseFile)
        {
            var proxySettings = this.GetProxySettings();
            string licenseXml = await _licensingHelper.Value.RequestPremiumLicenseAsync(licenseFile, proxySettings);
            return licenseXml;
        }

        /// <summary>
        /// Demo accounts get null. The license to renew is the current one or, when there is none,
        /// the one found for this machine's SID; an empty result throws before any request is sent.
        /// </summary>
        public async Task<string> UpdateLicense()
        {
            if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0) return null;

            string license = GetCurrentLicense() ?? await GetExisted();

            if (string.IsNullOrEmpty(license))
            {
                throw new Exception("Current license is empty.");
            }

            var proxySettings = this.GetProxySettings();
            string licenseXml = await _licensingHelper.Value.UpdateLicenseAsync(license, proxySettings);
            return licenseXml;
        }

        public async Task<string> GetExisted()
        {
            var proxySettings = this.GetProxySettings();
            string licenseXml = await _licensingHelper.Value.GetExistedAsync(GetMachineSID(), proxySettings);
            return licenseXml;
        }

        public async Task<string> GetBillingUrl(string sid) => await _licensingHelper.Value.GetBillingUrl(sid);

        public async Task<string> GetDefaultFreeTemplate()
        {
            var proxySettings = this.GetProxySettings();
            string licenseXml = await _licensingHelper.Value.GetDefaultFreeTemplateAsync(proxySettings);
            return licenseXml;
        }

        public async Task<bool> IsTrialLicenseUsed(string sid)
        {
            var proxySettings = this.GetProxySettings();
            return await _licensingHelper.Value.IsTrialLicenseUsedAsync(sid, proxySettings);
        }

        #endregion

        #region Update Server

        /// <summary>
        /// Asks the update source for the latest version through the configured proxy inside a
        /// SYSTEM task; errors are logged there and rethrown.
        /// </summary>
        public string GetLatestVersionNumber()
        {
            using (_taskManager.StartTask("SYSTEM", "GET_LATEST_VERSION"))
            {
                try
                {
                    var proxySettings = this.GetProxySettings();
                    return UpgradeHelper.GetLatestCynedexVersionNumber(proxySettings);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Blocks on the async build-date lookup with RunSync, logging and rethrowing errors inside
        /// its task.
        /// </summary>
        public DateTime? GetBuildDate(string version)
        {
            using (_taskManager.StartTask("SYSTEM", "GET_BUILD_DATE"))
            {
                try
                {
                    var proxySettings = this.GetProxySettings();
                    return AsyncHelpers.RunSync(() => UpgradeHelper.GetBuildDate(version, proxySettings));
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Build date of the running code, with no remote call.
        /// </summary>
        public DateTime GetCurrentBuildDate()
        {
            return UpgradeHelper.GetCurrentBuildDate();
        }

        /// <summary>
        /// Returns -1 instead of a version for demo accounts.
        /// </summary>
        public long GetDatabaseVersionNumber()
        {
            if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
            {
                return -1;
            }

            return _dataProvider.GetDatabaseVersion();
        }

        /// <summary>
        /// Returns null instead of a date for demo accounts.
        /// </summary>
        public string GetDatabaseBuildDate()
        {
            if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
            {
                return null;
            }

            return _dataProvider.GetLastBuildDate();
        }

        /// <summary>
        /// Machine list for the update dashboard, with two extra components on the main machine
        /// (PrimaryServerId 0): the database and the scheduler. Without such a machine the list is
        /// returned as found. The database status is Ok only when its version equals
        /// lastVersionNumber, e.g. 1170 against 1170 gives "1170, &lt;build date&gt;, Status: Ok",
        /// and any other pair gives Error.
        /// </summary>
        public ServerMachine[] GetServerMachinesWithDb(ServerMachine portal, long lastVersionNumber)
        {
            var machines = GetServerMachines(portal, true);
            ServerMachine main = machines.FirstOrDefault(x => x.PrimaryServerId == 0);
            if (main == null)
                return machines;

            long databaseVersion = GetDatabaseVersionNumber();
            string status = (databaseVersion == lastVersionNumber ? "Ok" : "Error");

            main.Components.Add(new ServerComponent
            {
                Name = "Database",
                Description = $"{databaseVersion}, {GetDatabaseBuildDate()}, Status: {status}",
                IsAzure = main.IsAzure,
            });

            main.Components.Add(BuildSchedulerComponent(main.IsAzure));

            // Components of each machine are sorted by FullName; a machine whose Components is
            // null keeps null.
            machines.ForEach(m => m.Components = m.Components?.OrderBy(c => c.FullName).ToList());

            // The main machine and the given portal object, matched by reference, come first
            // because true sorts above false in descending order; the rest follow by the FullName
            // of their first component, which after the sort above is the alphabetically first
            // one.
            return machines
                .OrderByDescending(m => m == main || m == portal)
                .ThenBy(m => m.Components?.FirstOrDefault()?.FullName)
                .ToArray();
        }

        /// <summary>
        /// Reports the scheduler as On when the newest heartbeat of any scheduler instance is
        /// younger than SchedulerDeadThreshold (300 s): a heartbeat 4 minutes old gives On, one 6
        /// minutes old gives Off. With no heartbeats Max yields null and Off follows. A database
        /// error is logged and shows Unknown. The version shown is this process's own.
        /// </summary>
        private ServerComponent BuildSchedulerComponent(bool isAzure)
        {
            string status;
            try
            {
                using var db = _dbContextFactory.Create();
                var freshnessCutoff = DateTimeOffset.Now - SchedulerDeadThreshold;
                var lastBeat = db.SchedulerInstances
                    .Where(i => i.LastHeartbeat != null)
                    .Max(i => i.LastHeartbeat);
                bool isAlive = lastBeat.HasValue && lastBeat.Value > freshnessCutoff;
                string workerStatus = isAlive ? "On" : "Off";
                status = $"{UpgradeHelper.GetCurrentVersion()}, Status: {workerStatus}";
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error reading scheduler heartbeat for dashboard");
                status = $"{UpgradeHelper.GetCurrentVersion()}, Status: Unknown";
            }

            return new ServerComponent
            {
                Name = "Scheduler",
                Description = status,
                IsAzure = isAzure
            };
        }

        /// <summary>
        /// Returns null for a null or empty GUID, so an instance without a GUID never merges into
        /// another machine; Azure machines are never matched.
        /// </summary>
        private static ServerMachine FindMachineByGuid(List<ServerMachine> machines, Guid? guid)
        {
            if (guid == null || guid == Guid.Empty)
                return null;

            return machines
                .Where(m => !m.IsAzure)
                .FirstOrDefault(m => m.Guid == guid);
        }

        /// <summary>
        /// Loads one registered WebDAV Portal instance untracked and throws if the id is unknown;
        /// the entity comes back with its access token already decrypted.
        /// </summary>
        private WebDavPortalInstancesEntity GetWebDavPortalInstance(int instanceId)
        {
            using var db = _dbContextFactory.Create();
            var found = db.WebDavPortalInstances.AsNoTracking()
                             .SingleOrDefault(x => x.Id == instanceId)
                       ?? throw new Exception($"WebDAV Portal instance {instanceId} is not registered.");
            return WithPlainAccessToken(found);
        }

        /// <summary>
        /// Replaces the entity's access token with its decrypted text in place and returns the same
        /// object; a null from DecryptOrPlain throws with a hint about the encryption key.
        /// </summary>
        private WebDavPortalInstancesEntity WithPlainAccessToken(WebDavPortalInstancesEntity instance)
        {
            var decoded = CryptoUtils.DecryptOrPlain(instance.AccessToken, this);
            instance.AccessToken = decoded ?? throw new Exception(
                "The access token of the WebDAV Portal on " + instance.MachineName + " cannot be decrypted. " +
                "Check the SQL encryption key, or restart its application pool so it publishes a new one.");
            return instance;
        }

        /// <summary>
        /// Adds one entry per WebDAV Portal instance. A failure to read the table is logged only
        /// when withErrorLog is set and leaves the list unchanged. Instances are probed in
        /// parallel, each probe bounded by WebDavPortalProbeTimeout (10 s).
        /// </summary>
        private void AppendWebDavPortalMachines(List<ServerMachine> machines, bool withErrorLog)
        {
            WebDavPortalInstancesEntity[] instances;
            try
            {
                using var db = _dbContextFactory.Create();
                instances = db.WebDavPortalInstances.AsNoTracking().ToArray();
            }
            catch (Exception ex)
            {
                if (withErrorLog)
                    _taskManager.WriteError(ex, "Can not read the WebDAV Portal instances");
                return;
            }

            var lockObject = new object();
            Parallel.ForEach(instances, instance =>
            {
                var machine = ProbeWebDavPortalInstance(instance, withErrorLog);

                // The shared list is read and changed only under this lock, since List is not safe
                // for concurrent writers. An instance whose machine GUID matches a non-Azure
                // machine already in the list adds its single component to that machine; otherwise
                // its own machine entry is added.
                lock (lockObject)
                {
                    var existing = FindMachineByGuid(machines, machine.Guid);
                    if (existing != null)
                        existing.Components.Add(machine.Components.Single());
                    else
                        machines.Add(machine);
                }
            });
        }

        /// <summary>
        /// Builds a machine entry for one instance with PrimaryServerId set to the negated instance
        /// id; DoUpgrade and GetInstallationLog treat a negative id as a WebDAV instance and negate
        /// it back, so instance 7 appears as -7. A failed probe, including a token that cannot be
        /// decrypted, marks the machine UpdateUnavailable with the error text and a hint as
        /// description instead of throwing.
        /// </summary>
        private ServerMachine ProbeWebDavPortalInstance(WebDavPortalInstancesEntity instance, bool withErrorLog)
        {
            var machine = new ServerMachine
            {
                PrimaryServerId = -instance.Id,
                SID = instance.MachineSid,
                Guid = instance.MachineGuid,
            };
            var component = new ServerComponent { Name = WebDavPortalComponentName, Url = instance.InternalUrl };
            machine.Components.Add(component);

            try
            {
                // The last argument is a callback that reloads the instance from the database by
                // id, with a freshly decrypted token.
                var status = WebDavPortalInstanceClient.GetStatus(
                    WithPlainAccessToken(instance),
                    WebDavPortalProbeTimeout,
                     () => GetWebDavPortalInstance(instance.Id));

                component.Description = status.Version.ToShortVersion();
                machine.ServerFreeSpacePercents = status.FreeSpacePercents;
            }
            catch (Exception ex)
            {
                machine.UpdateUnavailable = true;
                machine.Error = ex.Message;
                component.Description = "start/repair the WebDAV Portal to receive updates";
                if (withErrorLog)
                    _taskManager.WriteWarning(machine.Error);
            }

            // PrimaryServerVersion mirrors the description, so it holds either the short version
            // or the hint text.
            machine.PrimaryServerVersion = component.Description;
            return machine;
        }

        /// <summary>
        /// Demo accounts get null. With withErrorLog false the list is built without a task and
        /// nothing is logged; otherwise it is built inside a SYSTEM task that writes a warning for
        /// each machine with an error and a line for each other machine. Both paths append the
        /// WebDAV Portal instances to the remote servers.
        /// </summary>
        public ServerMachine[] GetServerMachines(ServerMachine portal, bool withErrorLog = true)
        {
            if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
            {
                return null;
            }

            if (!withErrorLog)
            {
                var cheapMachines = EsUpgradeHelper
                    .GetServerMachines(portal, _serverController, _taskManager, true)
                    .ToList();
                AppendWebDavPortalMachines(cheapMachines, false);
                return cheapMachines.ToArray();
            }

            using (_taskManager.StartTask("SYSTEM", "GET_MACHINES_FOR_UPDATE"))
            {
                var cheapMachines = EsUpgradeHelper.GetServerMachines(portal, _serverController, _taskManager, false).ToList();
                AppendWebDavPortalMachines(cheapMachines, true);
                var machines = cheapMachines.ToArray();

                foreach (var server in machines.Where(server => server.Error != null))
                {
                    _taskManager.WriteWarning("Server " + server.Components?.FirstOrDefault()?.Name +
                                              " has error " + server.Error);
                }

                foreach (var server in machines.Where(server => server.Error == null))
                {
                    _taskManager.Write($"Server {server.Components.First().Name} found (SID: {server.SID}, GUID: {server.Guid})");

                }
                return machines;
            }
        }

        /// <summary>
        /// Stops an update in progress. Both schedule lookups run before any task is stopped;
        /// running tasks named UPDATE_SERVER_WITH_SCHEDULER or whose item name is an upgrade task
        /// are stopped, the main update schedule is deleted, and of the scheduled-time schedules
        /// the first one-time one is deleted while the first other one is only stopped and stays
        /// stored. The updating flag is then reset and the dashboard asked to refresh.
        /// </summary>
        public void ForceStop()
        {
            // get upgrade schedule
            var upgradeSchedule = _schedulerController.Value.GetSchedulerByTask("SCHEDULE_TASK_UPDATE_SERVERS");
            var updateSchedules = _schedulerController.Value.GetSchedulersByTask("SCHEDULE_TASK_UPDATE_SERVERS_BY_SCHEDULED_TIME");

            // abort running update tasks
            var runningTasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Running)
                .Where(t => t.TaskName == "UPDATE_SERVER_WITH_SCHEDULER" || UpgradeTaskNames.IsUpgradeTask(t.ItemName));
            foreach (BackgroundTask task in runningTasks)
            {
                _taskManager.Write(task.Guid, "Forcibly stopped");
                _taskManager.StopTask(task.TaskId, true);
            }

            if (upgradeSchedule != null)
                _schedulerController.Value.DeleteSchedule(upgradeSchedule.ScheduleId);

            if (updateSchedules.Count > 0)
            {
                var oneTimeSchedule = updateSchedules.FirstOrDefault(s => s.ScheduleType == ScheduleType.OneTime);
                if (oneTimeSchedule != null)
                    _schedulerController.Value.DeleteSchedule(oneTimeSchedule.ScheduleId);

                var otherSchedule = updateSchedules.FirstOrDefault(s => s.ScheduleType != ScheduleType.OneTime);
                if (otherSchedule != null)
                    _schedulerController.Value.StopSchedule(otherSchedule.ScheduleId);
            }

            // Reset the updating flag so a future "Re-check in" starts from a known state.
            SetIsSchedulerUpdating("0");

            // Set that dashboard has to update itself.
            SetNeedUpdateDashboard("1");
        }

        /// <summary>
        /// Starts an update: refuses while a SCHEDULE_TASK_UPDATE_SERVERS schedule exists in
        /// GetSchedules(1) and unless maintenance mode is exactly MaintenanceReady, then adds the
        /// one-time update schedule, clears the updating flag and stores autoDisableMaintenance as
        /// "1" or "0". The maintenance check reads a value cached for up to 5 seconds.
        /// </summary>
        public void Upgrade(string serverIds, bool autoDisableMaintenance)
        {
            var serverUpgradeSchedules = new List<ScheduleInfo>();
            ObjectUtils.FillCollectionFromDataSet(serverUpgradeSchedules, _schedulerController.Value.GetSchedules(1));
            if (serverUpgradeSchedules.Any(s => s.TaskId == "SCHEDULE_TASK_UPDATE_SERVERS"))
                throw new Exception("Previous update has not finished yet. Please wait or remove corresponding Scheduler Task.");

            var maintenanceMode = this.GetMaintenanceMode();
            if (maintenanceMode != MaintenanceMode.MaintenanceReady)
            {
                throw new Exception($"Servers cannot be updated while maintenance mode is '{maintenanceMode}'. " +
                    "Enable maintenance mode, wait until it is fully active, then start the update.");
            }

            UpgradeAddTask(serverIds);
            SetIsSchedulerUpdating("0");
            SetIsMaintenanceAutoDisabled(autoDisableMaintenance ? "1" : "0");

            // On Azure the application controller update is started here too; if it throws,
            // maintenance is set back to Disabled when auto-disable was asked and the mode is not
            // already Disabled, the dashboard is flagged for a recheck, and the original exception
            // is rethrown.
            if (AzureDeploy.Instance.IsAzure())
            {
                try
                {
                    AzureDeploy.Instance.Update(ServerTypes.ApplicationController);
                }
                catch
                {
                    if (autoDisableMaintenance && this.GetMaintenanceMode() != MaintenanceMode.Disabled)
                    {
                        // Revert maintenance and let the dashboard recheck its services.
                        this.SetMaintenanceMode(MaintenanceMode.Disabled);
                        this.SetNeedUpdateDashboard("1");
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds a one-time "Update servers" schedule whose SERVER_ID parameter carries the given
        /// text unchanged, tagged as Int.
        /// </summary>
        private void UpgradeAddTask(string serverId)
        {
            _organizationController.Value.AddScheduleTask(
                1,
                "SCHEDULE_TASK_UPDATE_SERVERS",
                "Update servers",
                "OneTime",
                new ScheduleTaskParameterInfo[] {
                    new() { TaskId = "SCHEDULE_TASK_UPDATE_SERVERS", DataType = ScheduleTaskParameterType.Int, ParameterId = "SERVER_ID", ParameterValue = serverId },
                });
        }

        /// <summary>
        /// Collects the newest update log for two paths, the manual update schedule and the
        /// scheduled-time task, each as a job entry optionally followed by its server entry. A
        /// server entry is kept only if it started no earlier than its job: a job at 10:00 and a
        /// server run at 10:02 give both, while a server run at 09:55 is dropped. Each entry comes
        /// from the newer of the background task list and the audit log.
        /// </summary>
        public TaskLogDetails[] GetLastUpdateLog()
        {
            var background = _taskController.Value.GetTasks();
            var backJob = GetLastBackgroundTask(background, "RUN_SCHEDULE", "Update servers");
            var backServerJob = GetLastBackgroundTask(background, "UPDATE_SERVER_WITH_SCHEDULER", "");
            var jobAuditLog = GetLastAuditLog("SCHEDULER", "RUN_SCHEDULE", "Update servers");
            var serverAuditLog = GetLastAuditLog("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", "");
            var job = GetLog(backJob, jobAuditLog, "Start update remote servers");
            var serverJob = GetLog(backServerJob, serverAuditLog, "Start update a machine with the Scheduler");
            var logs = new List<TaskLogDetails>();
            if (job != null)
            {
                logs.Add(job);
                if (serverJob != null && serverJob.StartDate >= job.StartDate)
                {
                    logs.Add(serverJob);
                }
            }

            // Scheduled-time path
            backJob = GetLastBackgroundTask(background, "RUN_SCHEDULE", "UpgradeServerByScheduledTimeTask");
            backServerJob = GetLastBackgroundTask(background, "UpgradeServerByScheduledTimeTask", "");
            jobAuditLog = GetLastAuditLog("SCHEDULER", "RUN_SCHEDULE", "UpgradeServerByScheduledTimeTask");
            serverAuditLog = GetLastAuditLog("SYSTEM", "UpgradeServerByScheduledTimeTask", "");
            job = GetLog(backJob, jobAuditLog, "Start update remote servers");
            serverJob = GetLog(backServerJob, serverAuditLog, "Start update a machine with the Scheduler");
            if (job != null)
            {
                logs.Add(job);
                if (serverJob != null && serverJob.StartDate >= job.StartDate)
                {
                    logs.Add(serverJob);
                }
            }            

            return logs.ToArray();
        }

        /// <summary>
        /// Newest task with exactly this task and item name; tasks dated in the future are ignored.
        /// An empty item name matches only tasks whose item name is the empty string, not null.
        /// </summary>
        private BackgroundTask GetLastBackgroundTask(List<BackgroundTask> backgrounds, string taskName, string itemName)
        {
            return backgrounds.Where(b => b.TaskName == taskName && b.ItemName == itemName
                && b.StartDate <= DateTime.Now).OrderByDescending(b => b.StartDate).FirstOrDefault();
        }

        /// <summary>
        /// Queries the current user's audit log for the newest record of one source, task and item
        /// across all severities: one row, sorted by start date descending, with its execution log.
        /// The window starts at midnight UTC three days back, so at 10:00 UTC on the 10th it runs
        /// from the 7th at 00:00 to now. No record returns null.
        /// </summary>
        private LogRecord GetLastAuditLog(string sourceName, string taskName, string itemName)
        {
            var nowDateTime = _clock.GetCurrentInstant()
                .ToDateTimeOffset();

            var filter = new AuditLogTablePagedFilter
            {
                UserId = _securityContext.User.UserId,
                PackageId = 0,
                ItemId = 0,
                ItemName = itemName,
                StartDate = nowDateTime.Date.AddDays(-3),
                EndDate = nowDateTime,

                SourceName = sourceName,
                TaskName = taskName,
                CustomerId = 0,
                CustomerOrganizationId = 0,

                SortColumn = AuditLogViewColumns.StartDate,
                SortDirection = OrderDirection.Desc,

                PageIndex = 0,
                PageSize = 1,

                IsInformation = true,
                IsWarning = true,
                IsError = true,

                WithExecutionLog = true
            };
            var log = _auditLogController.Value.GetAuditLogRecordsPaged(filter);

            return log.Records.Length == 0 ? null : log.Records[0];
        }

        /// <summary>
        /// Picks the log source: the audit record when there is no background task or the record
        /// started later, otherwise the background task when there is no record or the task started
        /// later. The task branch loads the task's logs from its start date before formatting them.
        /// </summary>
        private TaskLogDetails GetLog(BackgroundTask backTask, LogRecord auditLog, string preText)
        {
            if ((backTask == null && auditLog != null) || 
                (backTask != null && auditLog != null && auditLog.StartDate > backTask.StartDate))
            {
                // Show audit log
                var log = new TaskLogDetails
                {
                    StartDate = auditLog.StartDate.DateTime,
                    PreText = $"{auditLog.StartDate.DateTime} - {preText}",
                    ExecutionLog = _taskManager.FormatExecutionLog(auditLog.ExecutionLog)
                };
                return log;
            }

            if (backTask != null) 
            {
                if (auditLog == null || backTask.StartDate > auditLog.StartDate) 
                {
                    backTask.Logs = _taskController.Value.GetLogs(backTask, backTask.StartDate);
                    string log = _taskManager.FormatExecutionLog(backTask);
                    var startDate = backTask.StartDate;
                    
                    return new TaskLogDetails
                    {
                        StartDate = startDate,
                        PreText = $"{startDate} - {preText}",
                        ExecutionLog = log
                    };
                }                
            }
            return null;
        }

        /// <summary>
        /// Per-call timeout passed to every WebDAV Portal client request in this class.
        /// </summary>
        private static readonly TimeSpan WebDavPortalProbeTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Runs the update of one target chosen by id: 0 updates this server itself, a negative id
        /// is a WebDAV Portal instance, a version starting with "1.0" ends the call without action,
        /// and any other id is a remote server. Demo accounts return at once. Errors are logged
        /// with a hint about the installer log and not rethrown, so the caller sees no exception.
        /// </summary>
        public void DoUpgrade(int serverId, string serverName, string version)
        {
            if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
                return;

            // Fifteen minutes from now in local time; both polling loops stop at the first check
            // after this moment.
            var timeoutTime = DateTime.Now.AddMinutes(15);
            _taskManager.Write("Start updating " + serverName + ". Timeout time: " + timeoutTime.ToLongTimeString());

            try
            {
                if (serverId == 0)
                {
                    _taskManager.Write("Start updating ES");
                    var proxySettings = this.GetProxySettings();
                    UpgradeHelper.UpgradeServer(proxySettings);
                    _taskManager.Write("Stop updating ES");
                }
                else if (serverId < 0)
                {
                    UpgradeWebDavPortal(-serverId, serverName, timeoutTime);
                }
                else if (version != null && version.StartsWith("1.0"))
                {
                    return;
                }
                else
                {                        
                        // Two proxies are set up for the same server: svcPackage starts the
                        // upgrade and proxy reads the version, so the version can be polled while
                        // the upgrade call is still running.
                        var svcPackage = new ServiceProviderProxy();
                        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, _serverController.Value, svcPackage, serverId);

                        bool mustLogger = false;
                        var proxy = new AutoDiscoveryProxy();
                        ServiceProviderHelper.ServerInit(_apiEnviromentHelper, _serverController.Value, proxy, serverId);

                        // Version before the upgrade; success is detected only by the version
                        // differing from this value.
                        string serverVersion = proxy.GetServerVersion();

                        // The upgrade call runs on the thread pool and is never awaited; leaving
                        // the loop does not cancel it.
                        var serverTask = Task.Run(() => svcPackage.UpgradeServer());

                        while (true)
                        {
                            // Each round waits a minute first, so the first check comes about a
                            // minute after the start and about 15 rounds fit before the timeout;
                            // InterruptionPoint is then the one place per round where the task
                            // manager is consulted.
                            global::System.Threading.Thread.Sleep(TimeSpan.FromMinutes(1));
                            _taskManager.InterruptionPoint();

                            if (timeoutTime < DateTime.Now)
                            {
                                _taskManager.WriteWarning($"Server {serverName} update was timed out.");
                                break;
                            }

                            try
                            {
                                // A faulted upgrade call is logged once through mustLogger, and
                                // polling still goes on while the version is read.
                                if (serverTask.IsFaulted && !mustLogger)
                                {
                                    _taskManager.WriteError(serverTask.Exception, "Server " + serverName + " has error on update.");
                                    mustLogger = true;
                                }

                                string newVersion = proxy.GetServerVersion();

                                if (serverVersion == newVersion)
                                {
                                    _taskManager.Write($"Server {serverName} version still {serverVersion} (status: {serverTask.Status}).");
                                }
                                else
                                {
                                    _taskManager.Write($"Server {serverName} was successfully updated from " +
                                                       $"{serverVersion} to {newVersion} version. Task was stopped by code.");
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed version read, for example while the server restarts
                                // during installation, is logged as a plain line and the loop
                                // continues until success or timeout.
                                _taskManager.Write($"Server {serverName} failed to get version number during installation. " +
                                    $"Last version was {serverVersion}. {ex.Message}");
                            }
                        }

                        _taskManager.Write("Server " + serverName + " finished.");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Server " + serverName +
                    " failed to update. See CYNEDEXInstallation.log.txt for more details (please find it by the file search)");
            }
        }

        /// <summary>
        /// Starts the update of a WebDAV Portal instance and probes its version until it changes or the timeout passes.
        /// </summary>
        private void UpgradeWebDavPortal(int instanceId, string serverName, DateTime timeoutTime)
        {
            // The instance and its start version are read before the upgrade starts; if either
            // fails, the exception reaches DoUpgrade's catch and no upgrade request is sent.
            var instance = GetWebDavPortalInstance(instanceId);

            string startVersion = WebDavPortalInstanceClient.GetStatus(
                instance,
                WebDavPortalProbeTimeout,
                 () => GetWebDavPortalInstance(instanceId)).Version;

            string machine = serverName + " on " + instance.MachineName;
            _taskManager.Write($"Server {machine} ({instance.InternalUrl}) is on version {startVersion}.");

            bool mustLogger = false;

            // StartUpgrade runs on the thread pool, unawaited, with a callback that reloads the
            // instance by id.
            var upgradeTask = Task.Run(() => WebDavPortalInstanceClient.StartUpgrade(
                instance,
                WebDavPortalProbeTimeout,
                 () => GetWebDavPortalInstance(instanceId)));

            while (true)
            {
                global::System.Threading.Thread.Sleep(TimeSpan.FromMinutes(1));
                _taskManager.InterruptionPoint();

                if (timeoutTime < DateTime.Now)
                {
                    _taskManager.WriteWarning($"Server {machine} update was timed out, its version is still {startVersion}. The instance " +
                        "logs the attempt under audit log source Web Dav Server Api, tasks Upgrade Requested and Upgrade Result; " +
                        "its installer log is behind the Latest Log button of its card.");
                    break;
                }

                try
                {
                    if (upgradeTask.IsFaulted && !mustLogger)
                    {
                        _taskManager.WriteError(upgradeTask.Exception, "Server " + machine + " has error on update.");
                        mustLogger = true;
                    }

                    // Each poll reloads the instance from the database, so an access token changed
                    // during the upgrade is picked up.
                    string newVersion = WebDavPortalInstanceClient.GetStatus(
                        GetWebDavPortalInstance(instanceId),
                        WebDavPortalProbeTimeout,
                        () => GetWebDavPortalInstance(instanceId)).Version;

                    if (startVersion == newVersion)
                    {
                        _taskManager.Write($"Server {machine} version still {startVersion} (status: {upgradeTask.Status}).");
                    }
                    else
                    {
                        _taskManager.Write($"Server {machine} was successfully updated from {startVersion} to {newVersion} version. " +
                            $"Task was stopped by code.");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Write($"Server {machine} failed to get version number during installation. Last version was {startVersion}. {ex.Message}");
                }
            }

            _taskManager.Write("Server " + machine + " finished.");
        }
        #endregion

        #region Scheduler Task

        /// <summary>
        /// SchedulerUpdated flag, with a missing or empty value read as "0".
        /// </summary>
        public string GetIsSchedulerUpdating()
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            if (string.IsNullOrEmpty(settings?["SchedulerUpdated"]))
            {
                return "0";
            }
            return settings["SchedulerUpdated"];
        }

        /// <summary>
        /// Each MaintenanceSettings setter reads the whole decrypted set, changes one key and
        /// writes the set back through SetSystemSettings, so the other keys are sent along; the
        /// return value is SetSystemSettings' code.
        /// </summary>
        public int SetIsSchedulerUpdating(string isUpdated)
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["SchedulerUpdated"] = isUpdated;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        /// <summary>
        /// The result code of SetSystemSettings is discarded here.
        /// </summary>
        public void SetSchedulerUpdateStartVersion(string version)
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["SchedulerUpdateStartVersion"] = version;
            SetSystemSettings("MaintenanceSettings", settings);
        }

        /// <summary>
        /// A missing value gives an empty string.
        /// </summary>
        public string GetSchedulerUpdateStartVersion()
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            return settings?["SchedulerUpdateStartVersion"] ?? string.Empty;
        }

        /// <summary>
        /// Fetches the installer log by the same id rule as DoUpgrade: 0 is this server, a negative
        /// id a WebDAV Portal instance and a positive id a remote server. Any failure is rethrown
        /// as a new exception naming the server id, with the original kept as inner exception.
        /// </summary>
        public InstallerLogEntry GetInstallationLog(int serverId)
        {
            try
            {
                if (serverId == 0)
                {
                    return UpgradeHelper.GetInstallationLog();
                }

                if (serverId < 0)
                {
                    return WebDavPortalInstanceClient.GetInstallationLog(
                        GetWebDavPortalInstance(-serverId),
                        WebDavPortalProbeTimeout,
                        () => GetWebDavPortalInstance(-serverId));
                }

                var svcPackage = new ServiceProviderProxy();
                ServiceProviderHelper.ServerInit(_apiEnviromentHelper, _serverController.Value, svcPackage, serverId);
                return svcPackage.GetInstallationLog();
            }
            catch (Exception ex)
            {
                throw new Exception($"Can not get log file (Server Id: {serverId}). Error: {ex.Message}.", ex);
            }
        }
        #endregion

        #region Maintenance mode

        /// <summary>
        /// True only for a configured crypto key that is neither empty nor the fixed literal
        /// compared here.
        /// </summary>
        public bool CheckHasCryptoKeyForUpgrade()
        {
            bool result = false;
            if (!Settings.Security.CryptoKey.IsNullOrEmpty() && Settings.Security.CryptoKey != "1234567890")
                result = true;
            return result;
        }

        /// <summary>
        /// Reads the mode from a memory cache entry that expires MAINTENANCE_CACHE_TIMEOUT (5 s)
        /// after it is set, else from MaintenanceSettings. Cache errors are swallowed both on read
        /// and on write, so the stored value still applies. A missing or empty Mode means Disabled;
        /// a value that is neither a MaintenanceMode name nor a number makes Enum.Parse throw to
        /// the caller.
        /// </summary>
        public MaintenanceMode GetMaintenanceMode()
        {
            try
            {
                if (_memoryCache.TryGetValue(MAINTENANCE_CACHE_KEY, out MaintenanceMode cachedMode))
                {
                    return cachedMode;
                }
            }
            catch (Exception)
            {
            }

            var maintenanceMode = MaintenanceMode.Disabled;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            if (!string.IsNullOrEmpty(settings?["Mode"]))
            {
                maintenanceMode = (MaintenanceMode)Enum.Parse(typeof(MaintenanceMode), settings["Mode"]);
            }

            try
            {
                _memoryCache.Set(MAINTENANCE_CACHE_KEY, maintenanceMode, TimeSpan.FromSeconds(MAINTENANCE_CACHE_TIMEOUT));
            }
            catch (Exception)
            {
            }

            return maintenanceMode;
        }

        /// <summary>
        /// Shortcut without server lists, so leaving maintenance this way sends the generic email.
        /// </summary>
        public int SetMaintenanceMode(MaintenanceMode mode)
        {
            return SetMaintenanceMode(mode, null, null);
        }

        /// <summary>
        /// Entering MaintenancePartial or switching to Disabled sends the notification first,
        /// inside its own task; a mail failure is logged and does not stop the mode change. Those
        /// two modes also reset AutoDisableMode to "0" before the set is saved.
        /// </summary>
        public int SetMaintenanceMode(
            MaintenanceMode mode,
            IReadOnlyList<ServerMachine> successServers,
            IReadOnlyList<ServerMachine> failedServers)
        {
            if (mode == MaintenanceMode.MaintenancePartial || mode == MaintenanceMode.Disabled)
            {
                using (_taskManager.StartTask("SYSTEM", "SEND_MAINTENANCE_NOTIFICATION"))
                {
                    try
                    {
                        SendMaintenanceModeNotificationEmail(mode, successServers, failedServers);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Maintenance mode notification email failed");
                    }
                }
            }

            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["Mode"] = mode.ToString();
            if (mode == MaintenanceMode.MaintenancePartial || mode == MaintenanceMode.Disabled)
            {
                settings["AutoDisableMode"] = "0";
            }
            var result = SetSystemSettings("MaintenanceSettings", settings);

            try
            {
                // Drops the cached mode so GetMaintenanceMode in this process reads the new value
                // at once instead of serving the old one for up to 5 seconds.
                _memoryCache.Remove(MAINTENANCE_CACHE_KEY);
            }
            catch (Exception)
            {
            }

            return result;
        }

        private void SendMaintenanceModeNotificationEmail(
            MaintenanceMode mode,
            IReadOnlyList<ServerMachine> successServers,
            IReadOnlyList<ServerMachine> failedServers)
        {
            var owner = _packageController.Value.GetPackageOwner(1);

            if (owner == null)
                return;

            // Resolve recipient emails from the EmailsNotification setting
            // (falls back to the owner's own email if the setting is empty).
            var ownerSettings = _userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.UPDATE_DASHBOARD);
            string emailsNotificationRaw = ownerSettings["EmailsNotification"];

            List<string> toEmails;
            if (string.IsNullOrWhiteSpace(emailsNotificationRaw))
            {
                if (string.IsNullOrWhiteSpace(owner.Email))
                    return;
                toEmails = new List<string> { owner.Email };
            }
            else
            {
                toEmails = emailsNotificationRaw
                    .Split(',')
                    .Select(e => e.Trim())
                    .Where(e => !string.IsNullOrEmpty(e))
                    .ToList();
                if (!toEmails.Any())
                    return;
            }

            string templateName = mode == MaintenanceMode.MaintenancePartial
                ? "SettingsSystemGoesIntoMaintenanceModeLetter"
                : "SettingsSystemGoesOutMaintenanceModeLetter";

            // If there is per-server status info (from server updates) and we are leaving maintenance mode,
            // substitute a status block into the template and feed it to SendMessage. Otherwise let
            // EmailManager.SendMessageByEmails handle everything.
            if (mode != MaintenanceMode.Disabled || (successServers == null && failedServers == null))
            {
                EmailManager.SendMessageByEmails(
                    user: owner,
                    emails: toEmails,
                    mailTemplate: templateName,
                    taskManager: _taskManager,
                    userController: _userController,
                    mailHelper: _mailHelper);
                return;
            }

            // The per-server path loads the owner's template itself; a disabled template ends with
            // a log line and no mail.
            var template = _userController.Value.GetMailTemplate(owner.UserId, templateName);
            if (!template.Enable)
            {
                _taskManager?.Write($"SendMessage: {templateName} is disabled, skipping.");
                return;
            }

            // The owner's HtmlMail choice picks both the template body and the status block
            // format; #ServerStatus# is replaced ignoring case, so "#serverstatus#" matches too.
            bool isHtml = owner.HtmlMail;
            string body = (isHtml ? template.HtmlBody : template.TextBody) ?? string.Empty;
            string statusBlock = BuildServerStatusBlock(isHtml, successServers, failedServers);
            body = body.Replace("#ServerStatus#", statusBlock, StringComparison.OrdinalIgnoreCase);

            var footerSettings = _userController.Value.GetUserGlobalMailFooterSettings(owner.UserId);
            var cssLink = _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId);

            _taskManager?.Write($"SendMessage: {templateName}");

            // One message per recipient with the same body, CC and footer; each result code is
            // logged, 0 as OK and any other value as an error, and sending continues with the next
            // address.
            foreach (var toEmail in toEmails)
            {
                int result = _mailHelper.Value.SendMessage(
                    template.From,
                    toEmail,
                    template.CC,
                    template.Subject,
                    body,
                    cssLink,
                    template.Priority,
                    isHtml,
                    null,
                    null,
                    footerSettings.MailFooter,
                    footerSettings.MailFooterHtml);

                if (result == 0)
                {
                    _taskManager?.Write($"SendMessage for {toEmail} - OK");
                }
                else
                {
                    _taskManager?.WriteError($"SendMessage for {toEmail} - error", new[] { "error code", result.ToString() });
                }
            }
        }

        /// <summary>
        /// Builds the status text for the leaving-maintenance email. Null lists count as empty.
        /// Without failures the all-updated sentence is written even when there are no successes
        /// either. A failure shows only the last '|'-separated part of Error, trimmed, e.g.
        /// "Connect failed | Timeout after 30s " gives "Timeout after 30s"; a null Error shows
        /// "Unreachable".
        /// </summary>
        private static string BuildServerStatusBlock(
            bool isHtml,
            IReadOnlyList<ServerMachine> successServers,
            IReadOnlyList<ServerMachine> failedServers)
        {
            var successes = successServers ?? Array.Empty<ServerMachine>();
            var failures = failedServers ?? Array.Empty<ServerMachine>();

            if (isHtml)
            {
                var sb = new StringBuilder();

                if (successes.Count > 0)
                {
                    sb.AppendLine("<p><strong>Successfully updated servers:</strong></p><ul>");
                    foreach (var s in successes)
                    {
                        // Names, versions and errors are HTML-encoded before going into markup, so
                        // a "<" in an error text stays literal.
                        string comp = WebUtility.HtmlEncode(s.Components?.FirstOrDefault()?.Name ?? "Unknown");
                        string ver = WebUtility.HtmlEncode(s.PrimaryServerVersion ?? "?");
                        sb.AppendLine($"<li style=\"color:#2e7d32\">{comp} — v{ver}</li>");
                    }
                    sb.AppendLine("</ul>");
                }

                if (failures.Count > 0)
                {
                    sb.AppendLine("<p><strong style=\"color:#c62828\">&#9888; Servers that could not be updated " +
                                  "(action required):</strong></p><ul>");
                    foreach (var f in failures)
                    {
                        string comp = WebUtility.HtmlEncode(f.Components?.FirstOrDefault()?.Name ?? "Unknown");

                        string err = WebUtility.HtmlEncode(f.Error?.Split('|').LastOrDefault()?.Trim() ?? "Unreachable");
                        sb.AppendLine($"<li style=\"color:#c62828\"><strong>{comp}</strong> — {err}</li>");
                    }
                    sb.AppendLine("</ul>");
                }
                else
                {
                    sb.AppendLine("<p>All servers updated successfully. No further action is required.</p>");
                }

                return sb.ToString();
            }
            else
            {
                // Text variant with the same content and rules, without encoding.
                var sb = new StringBuilder();

                if (successes.Count > 0)
                {
                    sb.AppendLine("Successfully updated servers:");
                    foreach (var s in successes)
                    {
                        string comp = s.Components?.FirstOrDefault()?.Name ?? "Unknown";
                        sb.AppendLine($"  - {comp} v{s.PrimaryServerVersion ?? "?"}");
                    }
                    sb.AppendLine();
                }

                if (failures.Count > 0)
                {
                    sb.AppendLine("WARNING - Servers that could not be updated (action required):");
                    foreach (var f in failures)
                    {
                        string comp = f.Components?.FirstOrDefault()?.Name ?? "Unknown";
                        string err = f.Error?.Split('|').LastOrDefault()?.Trim() ?? "Unreachable";
                        sb.AppendLine($"  - {comp}: {err}");
                    }
                }
                else
                {
                    sb.AppendLine("All servers updated successfully. No further action is required.");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// AutoDisableMode, with a missing or empty value read as "0".
        /// </summary>
        public string GetIsMaintenanceAutoDisabled()
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            if (string.IsNullOrEmpty(settings?["AutoDisableMode"]))
            {
                return "0";
            }
            return settings["AutoDisableMode"];
        }

        public int SetIsMaintenanceAutoDisabled(string isAutoDisabled)
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["AutoDisableMode"] = isAutoDisabled;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        /// <summary>
        /// Read from the admin's UPDATE_DASHBOARD settings: empty means on, and only "false" or "0"
        /// in any case turn it off, so "False" gives false and "no" gives true.
        /// </summary>
        public bool GetVerboseServerCheck()
        {
            var allSettings = _userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.UPDATE_DASHBOARD);
            string value = allSettings["VerboseServerCheck"];
            if (string.IsNullOrEmpty(value))
            {
                return true; // Default ON
            }
            return !value.Equals("false", StringComparison.OrdinalIgnoreCase)
                && !value.Equals("0", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores "true" or "false" in the same admin settings object and saves it back whole.
        /// </summary>
        public void SetVerboseServerCheck(bool verbose)
        {
            var allSettings = _userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.UPDATE_DASHBOARD);
            allSettings["VerboseServerCheck"] = verbose ? "true" : "false";
            _userController.Value.UpdateUserSettings(allSettings);
        }

        /// <summary>
        /// NeedUpdateDashboard flag, with a missing or empty value read as "0".
        /// </summary>
        public string GetNeedUpdateDashboard()
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            if (string.IsNullOrEmpty(settings?["NeedUpdateDashboard"]))
            {
                return "0";
            }
            return settings["NeedUpdateDashboard"];
        }

        public int SetNeedUpdateDashboard(string needUpdate)
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["NeedUpdateDashboard"] = needUpdate;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        /// <summary>
        /// IsCompleteEmailSent is stored as given and read back with "0" as default.
        /// </summary>
        public int SetIsCompleteEmailSent(string isCompleteEmailSent)
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["IsCompleteEmailSent"] = isCompleteEmailSent;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public string GetIsCompleteEmailSent()
        {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            if (string.IsNullOrEmpty(settings?["IsCompleteEmailSent"]))
            {
                return "0";
            }
            return settings["IsCompleteEmailSent"];
        }
        #endregion

        #region Proxy credentials

        /// <summary>
        /// Same as LoadProxySettings with the unreadable-password flag discarded.
        /// </summary>
        public ProxySettings GetProxySettings() => this.LoadProxySettings(out _);

        /// <summary>
        /// Proxy settings live serialized in the Value property of the ProxySettings set; no stored
        /// value gives a default object with the flag false. The password stays encrypted inside
        /// that blob and is decrypted here with TryDecryptStored, which sets passwordUnreadable
        /// when it fails.
        /// </summary>
        private ProxySettings LoadProxySettings(out bool passwordUnreadable)
        {
            passwordUnreadable = false;

            var settings = GetSystemSettingsInternal("ProxySettings", true);
            if (string.IsNullOrEmpty(settings?["Value"]))
            {
                // no stored proxy settings
                return new ProxySettings();
            }

            // deserialize proxy settings with the value stored in the database
            var proxySettings = ObjectUtils.Deserialize<ProxySettings>(settings["Value"]);

            // decrypt password
            passwordUnreadable = !CryptoUtils.TryDecryptStored(proxySettings.Password, this, out string decoded);
            proxySettings.Password = decoded;

            return proxySettings;
        }

        /// <summary>
        /// Validates and saves proxy settings. Keeping the stored password is asked for by
        /// UseExistingPassword with an empty password or by the six-space placeholder, and counts
        /// only when proxy and credentials are both enabled. It is allowed only for the same user
        /// name (exact match) and address (case ignored), else -3504, and not when the stored
        /// password is unreadable (-3950).
        /// </summary>
        public int SetProxySettings(ProxySettings proxySettings)
        {
            if (proxySettings.Enabled && proxySettings.UseCredentials
                && ((proxySettings.UseExistingPassword && string.IsNullOrEmpty(proxySettings.Password))
                    || (proxySettings.Password == "      ")))
            {
                // reuse the stored password, but only for the same user and proxy address
                var existingProxy = this.LoadProxySettings(out var existingUnreadable);

                if (proxySettings.UserName != existingProxy.UserName
                    || !String.Equals(proxySettings.Address, existingProxy.Address, StringComparison.OrdinalIgnoreCase))
                    return -3504;

                if (existingUnreadable)
                    return -3950;

                proxySettings.Password = existingProxy.Password;
            }
            else
            {
                // the placeholder alone never becomes a password
                if (proxySettings.Password == "      ")
                {
                    proxySettings.Password = string.Empty;
                }
            }

            // Cleared so the flag is never serialized as set.
            proxySettings.UseExistingPassword = false;

            // validate settings before storing them
            if (proxySettings.Enabled)
            {
                if (String.IsNullOrEmpty(proxySettings.Address))
                    return -3500;

                if (!Uri.IsWellFormedUriString(proxySettings.Address, UriKind.Absolute))
                    return -3501;
                
                if (proxySettings.UseCredentials)
                {
                    if (String.IsNullOrEmpty(proxySettings.UserName))
                        return -3502;

                    if (String.IsNullOrEmpty(proxySettings.Password))
                        return -3503;
                }
            }

            // encrypt sensitive information
            proxySettings.Password = CryptoUtils.Encrypt(proxySettings.Password, this);

            var settings = this.GetSystemSettingsInternal("ProxySettings", true);
            settings["Value"] = ObjectUtils.Serialize(proxySettings);
            return this.SetSystemSettings("ProxySettings", settings);
        }

        #endregion

        #region Crypto

        /// <summary>
        /// Master key queries go straight to the security data provider.
        /// </summary>
        public bool MasterKeyExists()
        {
            return _securityDataProvider.MasterKeyExists();
        }

        public bool IsMasterKeyEncryptedByServer()
        {
            return _securityDataProvider.IsMasterKeyEncryptedByServer();
        }

        /// <summary>
        /// Asks the injected crypto controller rather than this instance.
        /// </summary>
        public bool IsSQLEncryptionConverted()
        {
            return _cryptoController.IsSQLEncryptionConverted();

        }
        /// <summary>
        /// Stores the number as text in SecuritySettings, so 1 becomes "1".
        /// </summary>
        public int SetSQLEncryptionConverted(int enable)
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["SQLEncryptionEnabled"] = enable.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        /// <summary>
        /// Creates the database master key inside a SYSTEM task; errors are logged there and
        /// rethrown.
        /// </summary>
        public void CreateMasterKey(string password)
        {
            using (_taskManager.StartTask("SYSTEM", "CREATE_MASTER_KEY"))
            {
                try
                {
                    _securityDataProvider.CreateMasterKey(password);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Encrypts through the security data provider and returns the bytes as base64; null is
        /// encrypted as an empty string. On failure the task log records the parameter masked as
        /// "***" and the exception is rethrown.
        /// </summary>
        public string Encrypt(string str)
        {
            try
            {
                return Convert.ToBase64String(_securityDataProvider.Encrypt(str ?? ""));
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_ENCRYPT"))
                {
                    _taskManager.WriteParameter("str", "***");
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Any string that parses as base64, the empty one included, reaches the provider; its
        /// failures are logged with a hint about restoring the master key and rethrown.
        /// </summary>
        public string Decrypt(string str)
        {
            // null is treated as an empty value
            str ??= "";

            // a value that is not base64 was never encrypted: return it as it is
            byte[] asBase64;
            try
            {
                asBase64 = Convert.FromBase64String(str);
            }
            catch
            {
                return str;
            }

            try
            {
                return _securityDataProvider.Decrypt(asBase64);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_DECRYPT"))
                {
                    _taskManager.WriteParameter("str", "***");
                    _taskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                    throw;
                }
            }
        }

        /// <summary>
        /// The big-data variants pass text straight to the provider without base64 conversion and
        /// only add logging; EncryptBigData turns null into an empty string, DecryptBigData passes
        /// null on.
        /// </summary>
        public string EncryptBigData(string str)
        {
            try
            {
                return _securityDataProvider.EncryptBigData(str ?? "");
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_ENCRYPT_BIG"))
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public string DecryptBigData(string str)
        {
            try
            {
                return _securityDataProvider.DecryptBigData(str);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_DECRYPT_BIG"))
                {
                    _taskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                    throw;
                }
            }
        }

        /// <summary>
        /// Decrypts a binary value through the provider with the same logging and rethrow.
        /// </summary>
        public string DecryptBigBinary(byte[] binary)
        {
            try
            {
                return _securityDataProvider.DecryptBigBinary(binary);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_DECRYPT_BIG_BINARY"))
                {
                    _taskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                    throw;
                }
            }
        }

        /// <summary>
        /// Re-encrypts the values stored with the old scheme: reads them, maps each original to its
        /// new ciphertext, lets the provider replace them, and only then sets SQLEncryptionEnabled
        /// to 1, so a failure at any step leaves the flag unchanged. Failures are logged and
        /// rethrown.
        /// </summary>
        public void ConvertEncrypteds()
        {
            try
            {
                var originals = _securityDataProvider.GetAllEncrypteds();
                var dictionary = CreateDictionaryTable(originals);
                _securityDataProvider.ConvertEncrypteds(dictionary);
                SetSQLEncryptionConverted(1);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_CONVERT_ENCRYPTEDS"))
                {
                    _taskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                    throw;
                }
            }
        }

        /// <summary>
        /// Two-column table pairing each original ciphertext with this.Encrypt of its decrypted
        /// text; a failed decryption or encryption throws out of ConvertEncrypteds before the
        /// provider changes anything.
        /// </summary>
        private DataTable CreateDictionaryTable(List<OldEncryptedPasswords> originals)
        {
            var dictionary = new DataTable();
            dictionary.Columns.Add("Original", typeof(string));
            dictionary.Columns.Add("NewPass", typeof(string));
            foreach(var original in originals)
            {
                // NOTE that we don't use THIS.Decrypt() because we are decoding old style pwd
                string decrypted = CryptoUtils.Decrypt(original.Pass, this);
                dictionary.Rows.Add(original.Pass, Encrypt(decrypted));
            }
            return dictionary;
        }

        /// <summary>
        /// Backup, restore and reset each wrap one provider call in its own SYSTEM task, logging
        /// and rethrowing errors.
        /// </summary>
        public void BackupMasterKey(string fileName, string password)
        {
            using (_taskManager.StartTask("SYSTEM", "BACKUP_MASTER_KEY"))
            {
                try
                {
                    _securityDataProvider.BackupMasterKey(fileName, password);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            using (_taskManager.StartTask("SYSTEM", "RESTORE_MASTER_KEY"))
            {
                try
                {
                    _securityDataProvider.RestoreMasterKey(fileName, decryptPassword, newRecoveryPassword);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void RestoreMasterKeyWithPassword(string password)
        {
            using (_taskManager.StartTask("SYSTEM", "RESTORE_MASTER_KEY_WITH_PASSWORD"))
            {
                try
                {
                    _securityDataProvider.RestoreMasterKeyWithPassword(password);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            using (_taskManager.StartTask("SYSTEM", "RESET_MASTER_KEY_PASSWORD"))
            {
                try
                {
                    // The old password is verified first; an exception from that check skips the
                    // reset.
                    _securityDataProvider.VerifyRecoveryPassword(oldPassword);
                    _securityDataProvider.ResetRecoveryPassword(oldPassword, newPassword);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Stores the number as text in SecuritySettings; IsMoreFieldsEncrypted reads the provider
        /// instead and counts only "1" as on.
        /// </summary>
        public int SetMoreFieldsEncrypted(int enable)
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["MoreFieldsEncrypted"] = enable.ToString();
            return SetSystemSettings("SecuritySettings", settings);

        }
        public bool IsMoreFieldsEncrypted()
        {
            return _securityDataProvider.IsMoreFieldsEncrypted() == "1";
        }
        /// <summary>
        /// Schedules the field encryption as a one-time task. An existing
        /// SCHEDULE_TASK_ENCRYPT_DATABASE schedule throws; every exception is passed to WriteError
        /// and whatever that returns is thrown.
        /// </summary>
        public void EncryptMoreFields()
        {
            try
            {
                using (_taskManager.StartTask("SYSTEM", "SQL_CONVERT_MORE_ENCRYPTEDS"))
                {
                    var schedules = new List<ScheduleInfo>();
                    ObjectUtils.FillCollectionFromDataSet(schedules, _schedulerController.Value.GetSchedules(1));
                    if (schedules.Any(s => s.TaskId == "SCHEDULE_TASK_ENCRYPT_DATABASE"))
                        throw new Exception("Previous encryption has not finished yet. Please wait or remove corresponding Scheduler Task (SCHEDULE_TASK_ENCRYPT_DATABASE.");

                    _organizationController.Value.AddScheduleTask(
                        1,
                        "SCHEDULE_TASK_ENCRYPT_DATABASE",
                        "Encrypt database fields",
                        "OneTime");
                }

            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Running means such a schedule exists in GetSchedules(1), whatever the state of its
        /// tasks.
        /// </summary>
        public bool IsEncryptMoreFieldsRunning()
        {
            var schedules = new List<ScheduleInfo>();
            ObjectUtils.FillCollectionFromDataSet(schedules, _schedulerController.Value.GetSchedules(1));
            if (schedules.Any(s => s.TaskId == "SCHEDULE_TASK_ENCRYPT_DATABASE"))
                return true;
            return false;
        }


        public bool AreAllPasswordsSalted()
        {
            return _securityDataProvider.AreAllPasswordsSalted(); 
        }

        /// <summary>
        /// Defaults to 64 when unset; a non-numeric stored value makes Convert.ToInt32 throw.
        /// </summary>
        public int GetPasswordHashLength()
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            if (string.IsNullOrEmpty(settings?["PasswordHashLength"]))
            {
                return 64; 
            }
            return Convert.ToInt32(settings["PasswordHashLength"]);
        }

        public int SetPasswordHashLength(int length)
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["PasswordHashLength"] = length.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        /// <summary>
        /// Salts the stored password of each user not yet salted. The list from GetUsers is
        /// extended with a UserInfo for UserId 1, which has no user name, so its log line shows an
        /// empty name. Users that already have a Salt are skipped, which keeps a second salt from
        /// being applied.
        /// </summary>
        public void SaltAllPasswords()
        {
            using (_taskManager.StartTask("USER", "SALT_ALL_PASSWORDS"))
            {
                var users = _userController.Value.GetUsers(1, true, true, false);
                users.Add(new UserInfo() { UserId = 1 });
                int length = GetPasswordHashLength();
                foreach (var user in users)
                {
                    try
                    {
                        _taskManager.Write($"User: {user.UserName}, UserId: {user.UserId}");

                        var userDetails = _userController.Value.GetUserInternally(user.Id);
                        if (!String.IsNullOrEmpty(userDetails.Salt)) // very important to avoid RE-SALTING with a WRONG salt!
                        {
                            _taskManager.Write("User is already salted");
                            continue;
                        }

                        // Passes the current stored password back to ChangeUserPassword with the
                        // final flag true.
                        _userController.Value.ChangeUserPassword(user.Id, userDetails.Password, user.Id, true);
                    }
                    catch(Exception ex)
                    {
                        _taskManager.WriteError(ex);
                        // Let the process continue even if there is an exception, since we're part of a batch
                    }
                }
            }
        }
        #endregion

        #region General Access Tokens

        /// <summary>
        /// Stores a new general access token and returns it with its database id, or null on any
        /// error. Without a GUID a new one comes from CreateSecureGuid; expired tokens are purged
        /// before the insert. Explicit hours count from local now, otherwise the per-type default
        /// from GetGeneralAccessTokenExpiration applies.
        /// </summary>
        public GeneralAccessToken GenerateGeneralAccessToken(
            GeneralAccessTokenTypeEnum tokenType, Guid? accessTokenGuid = null, string? tokenData = null, int? expirationHours = null)
        {
            using (_taskManager.StartTask("SYSTEM", "GENERATE_GENERAL_ACCESS_TOKEN"))
            {
                try
                {
                    accessTokenGuid ??= SecurityUtils.CreateSecureGuid();

                    _dataProvider.DeleteGeneralAccessTokenExpired();

                    var generalAccessToken = new GeneralAccessToken
                    {
                        AccessTokenGuid = accessTokenGuid.Value,
                        TokenType = tokenType,
                        ExpirationDate = expirationHours != null ? DateTime.Now.AddHours(expirationHours.Value) : GetGeneralAccessTokenExpiration(tokenType),
                        TokenData = tokenData
                    };

                    generalAccessToken.ID = _dataProvider.AddGeneralAccessToken(generalAccessToken);
                    return generalAccessToken;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates a password public link with a random path: 192 random bytes give 256 base64
        /// characters with no padding, and '+', '/' and '=' are all replaced by '-' so the path
        /// needs no escaping. The returned URL is pageUrl, a slash and that path; any error is
        /// logged and returns null.
        /// </summary>
        public string GeneratePasswordsListAccessTokenLink(int userId, List<int> passwordsIds, string pageUrl, string sentToEmail, int? expirationHours = null, bool requiresAuthorization = false)
        {
            using (_taskManager.StartTask("SYSTEM", "GENERATE_PASSWORDS_LIST_ACCESS_TOKEN"))
            {
                try
                {
                    var publicLink = new PublicLink<PasswordPublicLinkData>
                    {
                        UserId = userId,
                        Link = Convert.ToBase64String(RandomNumberGenerator.GetBytes(192)).Replace('+', '-').Replace('/', '-').Replace('=', '-'),
                        LinkType = PublicLinkType.Password,
                        CreatedDate = DateTime.UtcNow,
                        ExpirationDate = expirationHours != null
                            ? DateTime.UtcNow.AddHours(expirationHours.Value)
                            : new DateTimeOffset(GetGeneralAccessTokenExpiration(GeneralAccessTokenTypeEnum.PasswordsListViewPublic)),
                        Data = new PasswordPublicLinkData
                        {
                            SentToEmail = sentToEmail,
                            RequiresAuthorization = requiresAuthorization,
                            PasswordIds = passwordsIds
                        }
                    };
                    _publicLinksController.Value.CreatePublicLink(publicLink);
                    return pageUrl + "/" + publicLink.Link;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return null;
                }
            }
        }

        public int SendPasswordsListViewEmail(int userId, List<int> passwordsIds, string sentToEmail, int senderUserId, string pageUrl, bool requiresAuthorization, int? expirationHours = null)
        {
            // The access check is done here, independent of the frontend form, so a caller
            // cannot send passwords it has no access to.
            _securityContext.CheckAccessToPasswords(passwordsIds);
            if (senderUserId != _securityContext.User.UserId)
            {
                throw new UnauthorizedAccessException("Access to the password is denied.");
            }

            if (!Uri.TryCreate(pageUrl, UriKind.Absolute, out var frontendUri)
                || (frontendUri.Scheme != Uri.UriSchemeHttps && frontendUri.Scheme != Uri.UriSchemeHttp)
                || !String.IsNullOrEmpty(frontendUri.UserInfo)
                || !String.IsNullOrEmpty(frontendUri.Query)
                || !String.IsNullOrEmpty(frontendUri.Fragment))
            {
                throw new UnauthorizedAccessException("Access to the password is denied.");
            }

            using (var task = _taskManager.StartTask("SYSTEM", "SEND_PASSWORDS_LIST_VIEW_EMAIL"))
            {
                try
                {
                    bool enforceRequiresAuthorization = _passwordsController.Value.IsSendPasswordsRequiresAuthorizationEnforced(userId);
                    // When the owner's policy enforces authorization the flag is forced to true;
                    // otherwise the caller's choice is kept.
                    requiresAuthorization = enforceRequiresAuthorization ? enforceRequiresAuthorization : requiresAuthorization;

                    string passwordsListAccessTokenLink = GeneratePasswordsListAccessTokenLink(userId, passwordsIds, pageUrl, sentToEmail, expirationHours, requiresAuthorization);

                    // -4600 means no link was created; the cause was already logged inside
                    // GeneratePasswordsListAccessTokenLink.
                    if (string.IsNullOrEmpty(passwordsListAccessTokenLink))
                    {
                        return -4600;
                    }

                    var owner = _userController.Value.GetUserInternally(userId);
                    var sender = _userController.Value.GetUserInternally(senderUserId);
                    var model = DocumentationsPasswordsListViewLetterExtentions.GetModel(owner, sender, passwordsListAccessTokenLink);
                    var template = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                    // The email is sent before logs and history are written, so a later failure
                    // returns -4601 after the message has gone out.
                    _mailHelper.Value.SendMessageBasedOnTemplate(owner, "DocumentationsPasswordsListViewLetter", sentToEmail, template);

                    // log each shared password and save the share history in one go
                    var passwordsShareHistory = new List<PasswordsShareHistoryEntity>();
                    // Share expiry in local time, from the given hours or from the default
                    // converted out of UTC; it is computed apart from the link's own expiry.
                    var shareExpirationDate = expirationHours != null
                        ? DateTime.Now.AddHours(expirationHours.Value)
                        : GetGeneralAccessTokenExpiration(GeneralAccessTokenTypeEnum.PasswordsListViewPublic).ToLocalTime();
                    foreach (var passwordId in passwordsIds)
                    {
                        // The log entry names the current user, or user 1 when there is none.
                        _passwordsLogController.Value.AddPasswordLog(
                            _securityContext.User?.UserId ?? 1,
                            passwordId,
                            DateTime.UtcNow,
                            $"Password with passwordId {passwordId} was sent to the email {sentToEmail}. " +
                            $"Start date: {(DateTime.Now):yyyy-MM-dd HH:mm:ss}. " +
                            $"Expiration date: {shareExpirationDate:yyyy-MM-dd HH:mm:ss}"
                        );

                        var passwordsShareHistoryEntry = new PasswordsShareHistoryEntity
                        {
                            PasswordId = passwordId,
                            UserId = userId,
                            Date = DateTime.UtcNow,
                            ExpirationDate = shareExpirationDate,
                            SentToEmail = sentToEmail
                        };

                        passwordsShareHistory.Add(passwordsShareHistoryEntry);
                    }

                    // All history rows are saved in a single SaveChanges after the loop.
                    using var db = _dbContextFactory.Create();
                    db.PasswordsShareHistory.AddRange(passwordsShareHistory);
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    return -4601;
                }
                return 0;
            }
        }

        /// <summary>
        /// Renders page bytes from the view model GetPasswordsList builds.
        /// </summary>
        public async Task<byte[]> PressPasswordsListAccessTokenLink(string publicLink, string ipAddress)
        {
            var viewModel = await GetPasswordsList(publicLink, ipAddress);
            return GetPasswordsListViewResultPage(viewModel);
        }

        /// <summary>
        /// Any exception, including the one raised when no link is found, is logged and reported as
        /// false.
        /// </summary>
        public bool IsPasswordsListRequiresAuthorization(string publicLink, string ipAddress)
        {
            try
            {
                var linkData = _publicLinksController.Value
                    .GetPublicLinkDataByLink<PasswordPublicLinkData>(publicLink, ipAddress);
                return linkData.Data.RequiresAuthorization;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves a public link into the password list. Checks run in order: unknown link,
        /// authorization, expiry, then an empty password set; an expired or empty link is deleted
        /// only after authorization has passed. An unknown link is reported as owned by user 1,
        /// with that user's expired message. Exceptions are logged and give null.
        /// </summary>
        public async Task<PasswordsListViewModel> GetPasswordsList(string publicLink, string ipAddress, string microsoftAuthSessionId = null)
        {
            using var task = _taskManager.StartTask("SYSTEM", "PRESS_PASSWORDS_LIST_ACCESS_TOKEN_LINK", publicLink);
            using var dbContext = _dbContextFactory.Create();

            PasswordsListViewModel result = null;
            try
            {
                // Get access data from link
                var linkData = _publicLinksController.Value.GetPublicLinkDataByLink<PasswordPublicLinkData>(publicLink, ipAddress);
                if (linkData == null)
                {
                    _taskManager.Write($"Requested access token {publicLink} doesn't exists. It's expired.");
                    return GetPasswordsListViewResultWithExpiredErrorMessage(1);
                }

                if (linkData.Data.RequiresAuthorization)
                {
                    if (string.IsNullOrEmpty(microsoftAuthSessionId))
                    {
                        _taskManager.Write($"Authorization required for access token {publicLink}, but no Microsoft Auth session ID was provided.");
                        return new PasswordsListViewModel()
                        {
                            Customer = GetPasswordsListOwner(linkData.UserId),
                            ErrorType = ErrorType.Permission,
                            ErrorMessage = "Authorization required for access token."
                        };
                    }

                    var ExternalLoginIdentitySessionEmail = _authController.Value.GetExternalLoginIdentitySession(microsoftAuthSessionId);
                    if (string.IsNullOrEmpty(ExternalLoginIdentitySessionEmail) ||
                        (!ExternalLoginIdentitySessionEmail.Equals(linkData.Data.SentToEmail, StringComparison.OrdinalIgnoreCase)))
                    {
                        _taskManager.Write($"Authorization failed for access token {publicLink}. Provided email '{ExternalLoginIdentitySessionEmail}' does not match expected '{linkData.Data.SentToEmail}'.");
                        return new PasswordsListViewModel()
                        {
                            Customer = GetPasswordsListOwner(linkData.UserId),
                            ErrorType = ErrorType.Permission,
                            ErrorMessage = "Authorization required for access token."
                        };
                    }
                }


                // An expired link is deleted and reported as expired; the helper also deletes the
                // general access token with the link's id.
                if (linkData.ExpirationDate < DateTime.Now)
                {
                    _taskManager.Write($"Requested access token {publicLink} has been expired.");
                    await _publicLinksController.Value.DeletePublicLink(linkData.Link);
                    return GetPasswordsListViewResultWithExpiredErrorMessage(linkData.UserId, linkData.Id);
                }

                // get view data from db
                var passwordIds = linkData.Data.PasswordIds;
                var passwordsAccessTokenViewDbModel = await _passwordsController.Value.GetPasswordsByIds(passwordIds);
                if (!passwordsAccessTokenViewDbModel.Any())
                {
                    _taskManager.Write($"Requested access token {linkData.Link} doesn't contains any passwords to view.");
                    await _publicLinksController.Value.DeletePublicLink(linkData.Link);
                    return GetPasswordsListViewResultWithExpiredErrorMessage(linkData.UserId, linkData.Id);
                }

                // Passwords are ordered by description for display.
                result = new PasswordsListViewModel()
                {
                    Customer = GetPasswordsListOwner(linkData.UserId),
                    AccessLink = linkData.Link,
                    Passwords = passwordsAccessTokenViewDbModel.OrderBy(x => x.PasswordDescription).ToList(),
                    ErrorMessage = null
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns one password value through a public link, or an empty string for every failure,
        /// so the caller cannot tell the reasons apart. Applies the same link, authorization and
        /// expiry rules as GetPasswordsList, plus a check that the password id belongs to the link,
        /// so a valid link cannot reveal other passwords.
        /// </summary>
        public async Task<string> PressShowPasswordButtonAccessTokenLink(string publicLink, int passwordId, string ipAddress, string microsoftAuthSessionId = null)
        {
            using var task = _taskManager.StartTask("SYSTEM", "PRESS_SHOW_PASSWORD_BUTTON_ACCESS_TOKEN_LINK", publicLink);
            string result = string.Empty;

            try
            {
                var linkData = _publicLinksController.Value.GetPublicLinkDataByLink<PasswordPublicLinkData>(publicLink, ipAddress);
                if (linkData == null)
                {
                    _taskManager.Write($"Requested access token {publicLink} doesn't exists. It's expired.");
                    return result;
                }

                if (linkData.Data.RequiresAuthorization)
                {
                    if (string.IsNullOrEmpty(microsoftAuthSessionId))
                    {
                        _taskManager.Write($"Authorization required for access token {publicLink}, but no Microsoft Auth session ID was provided.");
                        return result;
                    }

                    var ExternalLoginIdentitySessionEmail = _authController.Value.GetExternalLoginIdentitySession(microsoftAuthSessionId);
                    if (string.IsNullOrEmpty(ExternalLoginIdentitySessionEmail) ||
                        (!ExternalLoginIdentitySessionEmail.Equals(linkData.Data.SentToEmail, StringComparison.OrdinalIgnoreCase)))
                    {
                        _taskManager.Write($"Authorization failed for access token {publicLink}. Provided email '{ExternalLoginIdentitySessionEmail}' does not match expected '{linkData.Data.SentToEmail}'.");
                        return result;
                    }
                }


                if (linkData.ExpirationDate < DateTime.Now)
                {
                    _taskManager.Write($"Requested access token {publicLink} has been expired.");
                    await _publicLinksController.Value.DeletePublicLink(linkData.Link);
                    return result;
                }

                if (!linkData.Data.PasswordIds.Contains(passwordId))
                {
                    _taskManager.Write($"Requested password {passwordId} is not part of the access link {publicLink}.");
                    return result;
                }

                // The read is recorded under the link owner with the recipient's address; the
                // message keeps a {0} placeholder that GetPasswordValueById receives unformatted.
                result = _passwordsController.Value.GetPasswordValueById(passwordId, linkData.UserId, "Current password value (version: {0}) requested from Vault by access link sent to: " + linkData.Data.SentToEmail + ".");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                result = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Builds the result page document from the view model.
        /// </summary>
        private byte[] GetPasswordsListViewResultPage(PasswordsListViewModel viewModel)
        {
            var generator = new PasswordsListViewFormGenerator(_userController, _organizationController, viewModel);
            return generator.GenerateDocument(_packageController);
        }

        /// <summary>
        /// Null when the user does not exist; otherwise a UserInfo built from the internal record.
        /// </summary>
        private UserInfo GetPasswordsListOwner(int userId)
        {
            var internalUser = _userController.Value.GetUserInternally(userId);

            if (internalUser == null)
            {
                return null;
            }

            return new UserInfo(internalUser);
        }

        /// <summary>
        /// A given link id also deletes the general access token row with that id; the message
        /// comes from the owner's settings.
        /// </summary>
        private PasswordsListViewModel GetPasswordsListViewResultWithExpiredErrorMessage(int userId, int? linkDataId = null)
        {
            if (linkDataId != null)
            {
                _dataProvider.DeleteGeneralAccessToken(linkDataId.Value);
            }

            return new PasswordsListViewModel
            {
                Customer = GetPasswordsListOwner(userId),
                ErrorType = ErrorType.Expired,
                ErrorMessage = GetPasswordsListViewExpiredMessage(userId)
            };
        }

        /// <summary>
        /// Falls back to a fixed text when the owner has no custom expired message.
        /// </summary>
        private string GetPasswordsListViewExpiredMessage(int userId)
        {
            var settings = _userController.Value.GetUserSettings(userId, UserSettings.GENERAL_ACCESS_TOKEN_SETTINGS);

            return settings[UserSettings.PASSWORDS_LIST_VIEW_LINK_EXPIRED_MESSAGE] ?? "Your link has been expired. Please contact customer service.";
        }

        /// <summary>
        /// Default lifetime per token type, in hours from UTC now. Password list links use the
        /// current user's vault policy value when it parses as an integer, so "48" gives 48 hours
        /// and "abc" the built-in default; UserPrivateData uses TokenPAMCreationConfirmLifeSpan
        /// with default 1; other types and any exception give 12.
        /// </summary>
        private DateTime GetGeneralAccessTokenExpiration(GeneralAccessTokenTypeEnum tokenType)
        {
            int expirationTimeInHours;
            try
            {
                switch (tokenType)
                {
                    case GeneralAccessTokenTypeEnum.PasswordsListViewPublic:
                        var settings = _userController.Value.GetUserSettings(
                            _securityContext.User.UserId,
                            UserSettings.AZURE_KEY_VAULT_POLICY);
                        if (settings != null &&
                            !string.IsNullOrEmpty(settings[UserSettings.AZURE_KEY_VAULT_EXPIRATION_OF_PASSWORDS_LIST_VIEW_LINK_IN_HOURS])
                            && int.TryParse(settings[UserSettings.AZURE_KEY_VAULT_EXPIRATION_OF_PASSWORDS_LIST_VIEW_LINK_IN_HOURS], out int intValue))
                        {
                            expirationTimeInHours = intValue;
                        }
                        else
                        {
                            expirationTimeInHours = UserSettings.AzureKeyVaultPolicy_ExpirationOfPasswordsListViewLinkInHours;
                        }
                        break;
                    case GeneralAccessTokenTypeEnum.UserPrivateData:
                        var systemSettings = this.GetSystemSettingsInternal("GeneralAccessTokensSettings", decryptPassword: false);
                        expirationTimeInHours = systemSettings.GetValueOrDefault("TokenPAMCreationConfirmLifeSpan", 1);
                        break;
                    default:
                        expirationTimeInHours = 12;
                        break;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on 'GetGeneralAccessTokenExpiration'");
                expirationTimeInHours = 12;
            }

            return DateTime.UtcNow.AddHours(expirationTimeInHours);
        }

        #endregion

        #region Azure KeyVault

        /// <summary>
        /// Vault access swallows every exception: reading yields false with a null password, saving
        /// yields false.
        /// </summary>
        public bool TryGetPasswordFromVault(string key, out string password)
        {
            try
            {
                password = _passwordsController.Value.GetValueFromVaultByKey(key);
                return true;
            }
            catch
            {
                password = null;
                return false;
            }
        }

        public bool TrySavePasswordToVault(string key, string password)
        {
            try
            {
                _passwordsController.Value.SaveValueToVaultByKey(key, password);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Audit Log Migration

        /// <summary>
        /// Migration state comes straight from the data provider.
        /// </summary>
        public AuditLogMigrationState GetAuditLogMigrationState()
        {
            return _dataProvider.GetAuditLogMigrationState();
        }

        /// <summary>
        /// Newest audit record whose item name matches the pattern "Audit Log Migration%", returned
        /// as id, start date and severity.
        /// </summary>
        public AuditLogMigrationLastRunInfo GetAuditLogMigrationLastRun()
        {
            var (id, startDate, severityId) = _dataProvider.GetLastAuditLogRecordByItemNameLike("Audit Log Migration%");
            return new AuditLogMigrationLastRunInfo { Id = id, StartDate = startDate, SeverityId = severityId };
        }

        // Writes DB_SUFFIX / BATCH_SIZE / BATCH_PAUSE_MS as the default parameter values of the
        // audit log migration task.
        public void SyncAuditLogTaskParameters(string dbSuffix, int batchSize, int batchPauseMs)
        {
            // A null suffix becomes "_AuditLog" but an empty or blank one is stored as given;
            // numbers are written with the invariant culture.
            _dataProvider.UpdateScheduleTaskParameterDefault(AuditLogMigrationTaskId, "DB_SUFFIX", dbSuffix ?? "_AuditLog");
            _dataProvider.UpdateScheduleTaskParameterDefault(AuditLogMigrationTaskId, "BATCH_SIZE", batchSize.ToString(CultureInfo.InvariantCulture));
            _dataProvider.UpdateScheduleTaskParameterDefault(AuditLogMigrationTaskId, "BATCH_PAUSE_MS", batchPauseMs.ToString(CultureInfo.InvariantCulture));
        }

        // Returns the ScheduleId of a migration that is already running or pending;
        // otherwise creates a new one-time task and returns its ScheduleId.
        public int StartAuditLogMigration(string dbSuffix, int batchSize, int batchPauseMs)
        {
            // A schedule counts as active when any of its tasks is Running or Pending; the first
            // such schedule is returned and nothing new is created.
            var schedules = _schedulerController.Value.GetSchedulersByTask(AuditLogMigrationTaskId);
            foreach (var schedule in schedules)
            {
                var tasks = _taskController.Value.GetScheduleTasks(schedule.ScheduleId);
                if (tasks.Any(t => t.Status == BackgroundTaskStatus.Running || t.Status == BackgroundTaskStatus.Pending))
                {
                    return schedule.ScheduleId;
                }
            }

            // A null or blank suffix falls back to "_AuditLog"; numbers use the invariant culture.
            var parameters = new[]
            {
                new ScheduleTaskParameterInfo { ParameterId = "BATCH_SIZE", ParameterValue = batchSize.ToString(CultureInfo.InvariantCulture) },
                new ScheduleTaskParameterInfo { ParameterId = "BATCH_PAUSE_MS", ParameterValue = batchPauseMs.ToString(CultureInfo.InvariantCulture) },
                new ScheduleTaskParameterInfo { ParameterId = "DB_SUFFIX", ParameterValue = string.IsNullOrWhiteSpace(dbSuffix) ? "_AuditLog" : dbSuffix }
            };

            // The new schedule's id is returned, so callers get an id on both paths.
            return _schedulerController.Value.CreateOneTimeTask(
                1,
                AuditLogMigrationTaskId,
                AuditLogMigrationScheduleName,
                parameters,
                maxExecutionTime: 5);
        }

        #endregion

        /// <summary>
        /// Heartbeats older than this mark the scheduler Off on the dashboard.
        /// </summary>
        private static readonly TimeSpan SchedulerDeadThreshold = TimeSpan.FromSeconds(300);
        /// <summary>
        /// Cache key and lifetime in seconds for the maintenance mode read by GetMaintenanceMode.
        /// </summary>
        private const string MAINTENANCE_CACHE_KEY = "MaintenanceCache";
        private const int MAINTENANCE_CACHE_TIMEOUT = 5;
        /// <summary>
        /// Task id shared by the parameter sync, the active-run lookup and the creation of the
        /// migration schedule.
        /// </summary>
        private const string AuditLogMigrationTaskId = "SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB";
        private const string AuditLogMigrationScheduleName = "Audit Log Migration";
    }
}
