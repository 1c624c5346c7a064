/*
 * Exposes system-wide administration (settings, licensing, version and upgrade control,
 * maintenance mode, proxy, mail, regional defaults and master-key encryption) through both ASMX
 * web methods and WCF operations with REST bindings. Nearly every method forwards its arguments to
 * the static SystemController and returns the result as it is, so the class keeps no state and
 * imposes no order of calls. The few methods that add logic reshape a value on the way out or fix
 * an argument. The HTTP verb of each REST endpoint is set by its WebGet or WebInvoke attribute, so
 * REST clients must use exactly that verb.
 */
namespace TalleRex.EnterpriseServer.WebServices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using System.Web.Http;
    using System.Web.Services;
    using Microsoft.Web.Services3;
    using TalleRex.EnterpriseServer.Base.Upgrade;
    using TalleRex.EnterpriseServer.Database;
    using Providers.Common;
    using ServiceModel = System.ServiceModel;

    /// <summary>
    /// The namespace string is part of both the SOAP and the WCF contract, so changing it breaks
    /// clients built against it. Requiring ASP.NET compatibility makes the WCF host run inside the
    /// ASP.NET pipeline, so the same HttpContext-based code works for both entry points. The named
    /// policy is a WSE 3 policy looked up by that name.
    /// </summary>
    [WebService(Namespace = "http://smbsaas/TalleRex/enterpriseserver/")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver/")]
    [ToolboxItem(false)]
    [PolicyAttribute("ServerPolicy")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class esSystem : WebService
    {
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public SystemSettings GetSystemSettings(string settingsName)
        {
            return SystemController.GetSystemSettings(settingsName);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt)
        {
            // The decrypt flag goes to the controller unchanged, and whether stored values come
            // back decrypted is decided there.
            return SystemController.GetSystemSettingsActive(settingsName, decrypt);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool CheckIsTwilioEnabled()
        {
            return SystemController.CheckIsTwilioEnabled();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
	    [WebInvoke(Method = "PATCH") ]
        public int SetSystemSettings(string settingsName, SystemSettings settings)
        {
            // The int result is the controller's status code, passed back unchanged so the client
            // can interpret it.
            return SystemController.SetSystemSettings(settingsName, settings);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public List<QuotaInfo> GetQuotas()
        {
            return SystemController.GetQuotas();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetCurrentLicense()
        {
            return SystemController.GetCurrentLicense();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetMachineSID()
        {
            return SystemController.GetMachineSID();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
	    [WebInvoke(Method = "PATCH") ]
        public int SetLicense([FromBody] string licenseXml)
        {
            return SystemController.SetLicense(licenseXml);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Delete)]
	    [WebInvoke(Method = "DELETE") ]
        public int DeleteLicense()
        {
            // Deletion is expressed as storing a null license, so its result code and effects are
            // exactly those of SetLicense with a null argument.
            return SystemController.SetLicense(null);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public LicenseCommonSettings GetLicenseCommonSettings()
        {
            return SystemController.GetLicenseCommonSettings();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
	    [WebInvoke(Method = "PATCH") ]
        public int SetLicenseCommonSettings(LicenseCommonSettings commonSettings)
        {
            // Like SetLicense, this returns the controller's int status unchanged.
            return SystemController.SetLicenseCommonSettings(commonSettings);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public int VerifyLicense([FromBody] string licenseXml)
        {
            return SystemController.VerifyLicense(licenseXml);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
        [WebInvoke(Method = "POST")]
        public string RequestFreeLicense(LicenseFile licenseFile)
        {
            // The free and premium requests differ only in the controller method called, and both
            // return the controller's string as it is.
            return SystemController.RequestFreeLicense(licenseFile);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
        [WebInvoke(Method = "POST")]
        public string RequestPremiumLicense(LicenseFile licenseFile)
        {
            return SystemController.RequestPremiumLicense(licenseFile);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
        [WebInvoke(Method = "PATCH")]
        public string UpdateLicense()
        {
            // Takes no input; everything it needs is read by the controller.
            return SystemController.UpdateLicense();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
        [WebGet]
        public string GetExisted()
        {
            return SystemController.GetExisted();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("Licensing", RoleAccessType.Modify)]
        [WebGet]
        public string GetBillingUrl(string sid)
        {
            return SystemController.GetBillingUrl(sid);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetLatestVersionNumber()
        {
            return SystemController.GetLatestVersionNumber();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool AnyComponentDifferentVersion()
        {
            return SystemController.AnyComponentDifferentVersion();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public DateTime? GetBuildDate(string version)
        {
            return SystemController.GetBuildDate(version);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetDatabaseVersionNumber()
        {
            // ToString turns the controller's version value into text, so this endpoint's contract
            // stays a string.
            return SystemController.GetDatabaseVersionNumber().ToString();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public DateTime GetCurrentBuildDate()
        {
            return SystemController.GetCurrentBuildDate();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "POST")]
        public ServerMachine[] GetServerMachines(ServerMachine portal)
        {
            // The latest version number known to MigrationManager is read on every call and passed
            // along with the caller's portal machine. The machine list is therefore computed
            // against the migrations present in the running build.
            return SystemController.GetServerMachinesWithDb(portal, MigrationManager.GetLastVersionNumber());
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public void Upgrade(string serverIds, bool autoDisableMaintenance)
        {
            // serverIds arrives as one string and is handed over unparsed. autoDisableMaintenance
            // is passed as is, which links this call to the maintenance mode endpoints below.
            SystemController.Upgrade(serverIds, autoDisableMaintenance);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public void ForceStop()
        {
            SystemController.ForceStop();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public TaskLogDetails[] GetLastUpdateLog()
        {
            // Returns the controller's log entries as an array so both SOAP and REST serializers
            // can handle them.
            return SystemController.GetLastUpdateLog();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetInstallationLog(int serverId)
        {
            return SystemController.GetInstallationLog(serverId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public MaintenanceMode GetMaintenanceMode()
        {
            // This getter and SetMaintenanceMode form the read and write pair for the same mode
            // value, and the setter returns the controller's int status.
            return SystemController.GetMaintenanceMode();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
	    [WebInvoke(Method = "PATCH") ]
        public int SetMaintenanceMode(MaintenanceMode mode)
        {
            return SystemController.SetMaintenanceMode(mode);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetNeedUpdateDashboard()
        {
            // The dashboard update flag travels as a string in both directions, so
            // SetNeedUpdateDashboard stores whatever text it receives.
            return SystemController.GetNeedUpdateDashboard();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
	    [WebInvoke(Method = "PATCH") ]
        public int SetNeedUpdateDashboard(string needUpdate)
        {
            return SystemController.SetNeedUpdateDashboard(needUpdate);
        }


        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool CheckHasCryptoKeyForUpgrade()
        {
            return SystemController.CheckHasCryptoKeyForUpgrade();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public ProxySettings GetProxySettings()
        {
            // The controller's settings object is changed in place before it is returned.
            ProxySettings settings = SystemController.GetProxySettings();
            // When credentials are in use, the password is replaced with a fixed run of spaces, so
            // callers get a placeholder instead of the stored value. When UseCredentials is false,
            // the password is left as loaded.
            if (settings.UseCredentials)
                settings.Password = "      ";

            return settings;
        }

        [WebMethod]
        [ServiceModel.OperationContract]
	    [WebInvoke(Method = "PATCH") ]
        public int SetProxySettings(ProxySettings proxySettings)
        {
            return SystemController.SetProxySettings(proxySettings);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "POST")]
        public int SendMail(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments)
        {
            // All six arguments, including a possibly empty attachments array, are forwarded
            // unchanged, and the int result is the controller's status.
            return SystemController.SendMail(from, to, subject, body, isHtml, attachments);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetDefaultCountry()
        {
            // The three default getters each return the controller's string for country, culture
            // and language with no fallback here.
            return SystemController.GetDefaultCountry();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetDefaultCulture()
        {
            return SystemController.GetDefaultCulture();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public string GetDefaultLanguage()
        {
            return SystemController.GetDefaultLanguage();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool MasterKeyExists()
        {
            return SystemController.MasterKeyExists();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool IsMasterKeyEncryptedByServer()
        {
            return SystemController.IsMasterKeyEncryptedByServer();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool IsSQLEncryptionConverted()
        {
            // The controller reports conversion as an integer, and only exactly 1 counts as
            // converted. For example, 0 gives false, and so does 2 or -1.
            return SystemController.IsSQLEncryptionConverted() == 1;
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Add)]
	    [WebInvoke(Method = "POST") ]
        public void CreateMasterKey(String password)
        {
            // The password is passed straight to the controller, and the method returns nothing,
            // so failures reach the client only as exceptions.
            SystemController.CreateMasterKey(password);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void ConvertEncrypteds()
        {
            SystemController.ConvertEncrypteds();
        }


        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void BackupMasterKey(string fileName, string password)
        {
            // The file name and password are forwarded as received, with no checking of the path
            // or the password in this class.
            SystemController.BackupMasterKey(fileName, password);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            // Three separate values are forwarded: the backup file name, the password that opens
            // it and a new recovery password.
            SystemController.RestoreMasterKey(fileName, decryptPassword, newRecoveryPassword);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void RestoreMasterKeyWithPassword(string password)
        {
            SystemController.RestoreMasterKeyWithPassword(password);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            // The old and new passwords go to the controller together, and any comparison between
            // them happens there.
            SystemController.ResetRecoveryPassword(oldPassword, newPassword);
        }

       [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool IsMoreFieldsEncrypted()
        {
            // This check and EncryptMoreFields form a status and action pair, as
            // AreAllPasswordsSalted and SaltAllPasswords do below.
            return SystemController.IsMoreFieldsEncrypted();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void EncryptMoreFields()
        {
            SystemController.EncryptMoreFields();
        }

              [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public bool AreAllPasswordsSalted()
        {
            return SystemController.AreAllPasswordsSalted();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [MethodAccess("SystemSettings", RoleAccessType.Modify)]
        [WebGet]
        public void SaltAllPasswords()
        {
            // Takes no arguments and returns nothing, so the client can learn the outcome only by
            // calling AreAllPasswordsSalted afterwards.
            SystemController.SaltAllPasswords();
        }
    }
}
