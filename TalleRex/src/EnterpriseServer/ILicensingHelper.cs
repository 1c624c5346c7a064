/*
 * Declares license handling: reading and setting the current license XML, common settings,
 * verification and refresh, and requests for new or updated licenses.
 */
using TalleRex.Core.Common;
using TalleRex.CoreEnterpriseServer;

namespace TalleRex.EnterpriseServer
{
    public interface ILicensingHelper
    {
        string GetCurrentLicense();
        int SetLicense(string licenseXml);
        LicenseCommonSettings GetLicenseCommonSettings();
        int SetLicenseCommonSettings(LicenseCommonSettings commonSettings);
        /// <summary>
        /// The outbound calls here take a ProxySettings argument, as do RequestFreeLicense,
        /// RequestPremiumLicense and UpdateLicense. Proxy configuration is therefore supplied per
        /// call.
        /// </summary>
        string GetExisted(string sid, ProxySettings proxySettings);
        string GetBillingUrl(string sid);
        void RefreshLicense();
        /// <summary>
        /// Takes the same license XML string as SetLicense.
        /// </summary>
        int VerifyLicense(string licenseXml);
        string RequestFreeLicense(LicenseFile license, ProxySettings proxySettings);
        string RequestPremiumLicense(LicenseFile license, ProxySettings proxySettings);
        string UpdateLicense(string licenseXml, ProxySettings proxySettings);
    }
}
