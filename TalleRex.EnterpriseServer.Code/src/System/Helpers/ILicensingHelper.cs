using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.System.Helpers;

/// <summary>
/// Licensing contract. SetLicense, SetLicenseCommonSettings and VerifyLicense report through an int
/// whose meaning this interface does not define, so check the implementation before testing it
/// against a value. Every async member except GetBillingUrl takes ProxySettings on each call, so
/// the proxy is chosen per call and is not stored here. License XML goes in as a string in
/// SetLicense, VerifyLicense and UpdateLicenseAsync. The request methods take a LicenseFile object
/// instead.
/// </summary>
public interface ILicensingHelper
{
	/// <summary>
	/// Gets the current license.
	/// </summary>
	/// <returns>A string containing the result of the operation.</returns>
	string GetCurrentLicense();

	/// <summary>
	/// Sets the license XML for the system.
	/// </summary>
	/// <param name="licenseXml">The XML string containing the license information.</param>
	/// <returns>An integer representing the result of the operation.</returns>
	int SetLicense(string licenseXml);

	/// <summary>
	/// Retrieves the license common settings.
	/// </summary>
	/// <returns>The license common settings.</returns>
	LicenseCommonSettings GetLicenseCommonSettings();

	/// <summary>
	/// Sets the common license settings.
	/// </summary>
	/// <param name="commonSettings">The common settings for the license.</param>
	/// <returns>An integer representing the result of the operation.</returns>
	int SetLicenseCommonSettings(LicenseCommonSettings commonSettings);

	/// <summary>
	/// Gets the existing license asynchronously.
	/// </summary>
	/// <param name="sid">The session ID.</param>
	/// <returns>The existing license.</returns>
	Task<string> GetExistedAsync(string sid, ProxySettings proxySettings);

	/// <summary>
	/// Gets the billing URL for the specified session ID.
	/// </summary>
	/// <param name="sid">The session ID.</param>
	/// <returns>The billing URL.</returns>
	Task<string> GetBillingUrl(string sid);

	/// <summary>
	/// Refreshes the license.
	/// </summary>
	void RefreshLicense();

	/// <summary>
	/// Verifies the license XML.
	/// </summary>
	/// <param name="licenseXml">The license XML.</param>
	/// <returns>An integer indicating the result of the verification.</returns>
	int VerifyLicense(string licenseXml);

	/// <summary>
	/// Requests a free license asynchronously.
	/// </summary>
	/// <param name="license">The license file.</param>
	/// <returns>The result of the request.</returns>
	Task<string> RequestFreeLicenseAsync(LicenseFile license, ProxySettings proxySettings);

	/// <summary>
	/// Requests a premium license asynchronously.
	/// </summary>
	/// <param name="license">The license file.</param>
	/// <returns>The result of the request.</returns>
	Task<string> RequestPremiumLicenseAsync(LicenseFile license, ProxySettings proxySettings);

	/// <summary>
	/// Updates the license asynchronously.
	/// </summary>
	/// <param name="licenseXml">The license XML.</param>
	/// <returns>The updated license.</returns>
	Task<string> UpdateLicenseAsync(string licenseXml, ProxySettings proxySettings);

	/// <summary>
	/// Gets the default free template asynchronously.
	/// </summary>
	/// <returns>The default free template.</returns>
	Task<string> GetDefaultFreeTemplateAsync(ProxySettings proxySettings);

	/// <summary>
	/// Checks if the trial license is being used asynchronously.
	/// </summary>
	/// <returns>A boolean indicating whether the trial license is being used.</returns>
	Task<bool> IsTrialLicenseUsedAsync(string sid, ProxySettings proxySettings);
}
