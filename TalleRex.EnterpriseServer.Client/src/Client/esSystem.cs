/*
 * Exposes server operations under the esSystem route as pairs of methods, one blocking and one
 * awaitable, that share an address and a request body. Each method builds its address with
 * EnviromentHelper.GetUri from "esSystem/" plus its own name without the Async suffix, then sends
 * a single POST through the inherited SendPostRequestAsync with the fixed trailing arguments true
 * and default. When IsSuccess is false, the exception from GetException is thrown. Otherwise the
 * method returns Data, or nothing for the void operations. The class keeps no fields, and no
 * method checks that another has been called first, so any required order is left to the caller.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using TalleRex.Base.BaseProxy.Base;
    using TalleRex.EnterpriseServer.Base.System;
    using TalleRex.Base.BaseProxy.Base.Models;
    using TalleRex.EnterpriseServer.Base.Packages;
    using System.Threading.Tasks;
    using TalleRex.EnterpriseServer.Base.Licensing;
    using TalleRex.EnterpriseServer.Base.Upgrade;
    using TalleRex.Providers.Base.Core;
    using TalleRex.Providers.Base.Common;
    using TalleRex.EnterpriseServer.Base.Log;

    /// <summary>
    /// ServiceProxy supplies the SendPostRequestAsync overloads used below. The class adds no
    /// constructor and no fields, so nothing here carries settings or results from one call to the
    /// next, and two calls never share state on this side.
    /// </summary>
    public class esSystem : ServiceProxy
    {
        
        /// <summary>
        /// Sends settingsName by itself as the whole request body, as a bare string rather than a
        /// named field. GetSystemSettingsActive, by contrast, wraps its arguments in an anonymous
        /// object. The typed call reads the response as a SystemSettings instance.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.System.SystemSettings GetSystemSettings(string settingsName)
        {
			// RunSync receives a lambda and returns the lambda's awaited result, so the calling
			// thread waits for the whole round trip before the IsSuccess check runs. The request
			// is issued only when RunSync invokes the lambda.
			ApiResponse<TalleRex.EnterpriseServer.Base.System.SystemSettings> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.SystemSettings, object>(
					EnviromentHelper.GetUri("esSystem/GetSystemSettings"),
					 settingsName, true, default));;

			// A failed response never reaches the return statement because the exception built by
			// GetException is thrown instead. A failure therefore shows up only as this exception
			// and never through the return value.
			if (!response.IsSuccess) {
				throw response.GetException();
			}

			// Data is returned without a null check. Whatever a successful response carries,
			// including null, reaches the caller unchanged.
			return response.Data;
        }
        /// <summary>
        /// Uses the same address and the same bare-string body as GetSystemSettings. Here the throw
        /// happens inside an async method, so it faults the returned task and the exception
        /// surfaces where the caller awaits it.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.System.SystemSettings> GetSystemSettingsAsync(string settingsName)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.SystemSettings> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.SystemSettings, object>(
					EnviromentHelper.GetUri("esSystem/GetSystemSettings"),
					 settingsName, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Takes no arguments and posts a new Empty instance as the body. Every parameterless
        /// method in this class uses the same placeholder. A false result means the server answered
        /// successfully with false, because a failed call throws instead.
        /// </summary>
        public bool CheckClientIpFilterSettings()
        {
			// The bool type argument fixes how Data is read. The second type argument, object,
			// lets any body shape pass, including Empty.
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckClientIpFilterSettings"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable form of CheckClientIpFilterSettings with the same Empty body and address. It
        /// blocks no thread while the request is in flight.
        /// </summary>
        public async Task<bool> CheckClientIpFilterSettingsAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckClientIpFilterSettings"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Wraps both arguments in one anonymous object, so the body carries settingsName and
        /// decrypt as named fields. decrypt is forwarded unchanged; this method neither decrypts
        /// nor inspects the settings it returns.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.System.SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.SystemSettings> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.SystemSettings, object>(
					EnviromentHelper.GetUri("esSystem/GetSystemSettingsActive"),
					 new  {settingsName= settingsName, decrypt= decrypt}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Builds exactly the same anonymous shape as the blocking overload. If a field is renamed
        /// or added in one of the pair, the other must be changed to match, or the two overloads
        /// would post different bodies to one address.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.System.SystemSettings> GetSystemSettingsActiveAsync(string settingsName, bool decrypt)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.SystemSettings> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.SystemSettings, object>(
					EnviromentHelper.GetUri("esSystem/GetSystemSettingsActive"),
					 new  {settingsName= settingsName, decrypt= decrypt}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool query. The result comes only from a successful response's Data, so
        /// true or false is always a server answer and never a local default.
        /// </summary>
        public bool CheckIsTwilioEnabled()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckIsTwilioEnabled"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable counterpart with the same Empty body. Failures fault the returned task instead
        /// of returning false.
        /// </summary>
        public async Task<bool> CheckIsTwilioEnabledAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckIsTwilioEnabled"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Pairs the settings name with the complete settings object in one body. The int from Data
        /// is returned untouched. This code compares it against nothing, so any meaning of its
        /// value belongs to the server.
        /// </summary>
        public int SetSystemSettings(string settingsName, TalleRex.EnterpriseServer.Base.System.SystemSettings settings)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetSystemSettings"),
					 new { settingsName= settingsName, settings= settings}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of SetSystemSettings. The anonymous body must keep the same two field names
        /// as the blocking overload.
        /// </summary>
        public async Task<int> SetSystemSettingsAsync(string settingsName, TalleRex.EnterpriseServer.Base.System.SystemSettings settings)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetSystemSettings"),
					 new { settingsName= settingsName, settings= settings}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Forwards all six arguments in one body. attachments is passed as given, whether null,
        /// empty or populated. isHtml is only carried and is never used here to change the body
        /// text.
        /// </summary>
        public int SendMail(string from, string to, string subject, string body, bool isHtml, TalleRex.EnterpriseServer.Base.System.EmailAttachment[] attachments)
        {
			// Each argument becomes an identically named field of the anonymous object. For
			// example, subject "Hi" and isHtml false appear as subject = "Hi" and isHtml = false
			// in the posted object.
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SendMail"),
					 new { from= from, to= to, subject= subject, body= body, isHtml= isHtml, attachments= attachments}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable mail send. It applies no local validation to the from or to addresses, so
        /// malformed values are detected only by a failed response.
        /// </summary>
        public async Task<int> SendMailAsync(string from, string to, string subject, string body, bool isHtml, TalleRex.EnterpriseServer.Base.System.EmailAttachment[] attachments)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SendMail"),
					 new { from= from, to= to, subject= subject, body= body, isHtml= isHtml, attachments= attachments}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns the string Data from a parameterless call. An empty string or null from a
        /// successful response is passed straight through.
        /// </summary>
        public string GetDefaultCountry()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultCountry"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetDefaultCountry with the same Empty body and address.
        /// </summary>
        public async Task<string> GetDefaultCountryAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultCountry"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Same pattern as GetDefaultCountry but at its own address. The returned string is not
        /// parsed into a culture object here.
        /// </summary>
        public string GetDefaultCulture()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultCulture"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetDefaultCulture. The string is returned as received.
        /// </summary>
        public async Task<string> GetDefaultCultureAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultCulture"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless string getter. No fallback value is supplied when Data is null.
        /// </summary>
        public string GetDefaultLanguage()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultLanguage"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async GetDefaultLanguage with the same address and Empty body.
        /// </summary>
        public async Task<string> GetDefaultLanguageAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultLanguage"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns the string Data with no trimming or null replacement.
        /// </summary>
        public string GetPartnerOrganization()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetPartnerOrganization"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetPartnerOrganization.
        /// </summary>
        public async Task<string> GetPartnerOrganizationAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetPartnerOrganization"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Typed as bool? throughout, so Data may be null and callers must handle three outcomes:
        /// true, false, or no value. GetIsAllowResellerToEditTemplates uses a plain bool, which
        /// leaves no room for null.
        /// </summary>
        public bool? GetIsAllowResellerToCreateCustomPlans()
        {
			// Both type arguments line up with the nullable return. Changing the first to bool
			// would make a null answer unrepresentable in the result.
			ApiResponse<bool?> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool?, object>(
					EnviromentHelper.GetUri("esSystem/GetIsAllowResellerToCreateCustomPlans"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form that keeps the nullable bool. Awaiting callers should test HasValue before
        /// reading Value.
        /// </summary>
        public async Task<bool?> GetIsAllowResellerToCreateCustomPlansAsync()
        {
			ApiResponse<bool?> response = await SendPostRequestAsync<bool?, object>(
					EnviromentHelper.GetUri("esSystem/GetIsAllowResellerToCreateCustomPlans"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Plain bool result from an Empty body. Unlike the neighbouring custom-plans call, a
        /// successful answer here can only be true or false.
        /// </summary>
        public bool GetIsAllowResellerToEditTemplates()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/GetIsAllowResellerToEditTemplates"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable counterpart of GetIsAllowResellerToEditTemplates.
        /// </summary>
        public async Task<bool> GetIsAllowResellerToEditTemplatesAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/GetIsAllowResellerToEditTemplates"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends seven fields in one body. expirationHours defaults to null, so a call such as
        /// SendPasswordsListViewEmail(1, new[] { 4, 9 }, email, 2, url, true) still includes
        /// expirationHours in the anonymous object, set to null. passwordsIds is forwarded without
        /// checks for null, empty or repeated ids.
        /// </summary>
        public int SendPasswordsListViewEmail(int userId, int[] passwordsIds, string sentToEmail, int senderUserId, string pageUrl, bool requiresAuthorization, int? expirationHours = null)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SendPasswordsListViewEmail"),
					 new { userId= userId, passwordsIds= passwordsIds, sentToEmail= sentToEmail, senderUserId= senderUserId, pageUrl= pageUrl, requiresAuthorization= requiresAuthorization, expirationHours= expirationHours}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async version with the same optional expirationHours default of null and the same
        /// seven-field body as the blocking overload.
        /// </summary>
        public async Task<int> SendPasswordsListViewEmailAsync(int userId, int[] passwordsIds, string sentToEmail, int senderUserId, string pageUrl, bool requiresAuthorization, int? expirationHours = null)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SendPasswordsListViewEmail"),
					 new { userId= userId, passwordsIds= passwordsIds, sentToEmail= sentToEmail, senderUserId= senderUserId, pageUrl= pageUrl, requiresAuthorization= requiresAuthorization, expirationHours= expirationHours}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns the QuotaInfo array from Data as-is. A successful response may still yield null
        /// or an empty array, and this method adds no default.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[] GetQuotas()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[], object>(
					EnviromentHelper.GetUri("esSystem/GetQuotas"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetQuotas. The array reference from the response is returned without copying
        /// or filtering.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[]> GetQuotasAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[], object>(
					EnviromentHelper.GetUri("esSystem/GetQuotas"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the nullable packageId itself as the body rather than inside a named field.
        /// GetAccountManagementQuotas() passes null as the body, while
        /// GetAccountManagementQuotas(7) passes the boxed value 7.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[] GetAccountManagementQuotas(int? packageId = null)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[], object>(
					EnviromentHelper.GetUri("esSystem/GetAccountManagementQuotas"),
					 packageId, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form with the same optional packageId and the same bare-value body.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[]> GetAccountManagementQuotasAsync(int? packageId = null)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Packages.QuotaInfo[], object>(
					EnviromentHelper.GetUri("esSystem/GetAccountManagementQuotas"),
					 packageId, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns the license as a plain string. GetCurrentSystemLicense instead reads the
        /// response as a LicenseFile object, so the two calls are not interchangeable.
        /// </summary>
        public string GetCurrentLicense()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetCurrentLicense"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetCurrentLicense with the same Empty body.
        /// </summary>
        public async Task<string> GetCurrentLicenseAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetCurrentLicense"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Reads the response as a LicenseFile rather than a string. RequestFreeLicense and
        /// RequestPremiumLicense accept that same type as their body.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Licensing.LicenseFile GetCurrentSystemLicense()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Licensing.LicenseFile> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Licensing.LicenseFile, object>(
					EnviromentHelper.GetUri("esSystem/GetCurrentSystemLicense"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetCurrentSystemLicense. The LicenseFile instance from Data is returned
        /// unchanged.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Licensing.LicenseFile> GetCurrentSystemLicenseAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Licensing.LicenseFile> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Licensing.LicenseFile, object>(
					EnviromentHelper.GetUri("esSystem/GetCurrentSystemLicense"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless string getter. The returned value is often passed on as the sid argument
        /// of GetBillingUrl or IsTrialLicenseUsed, although nothing here links the calls.
        /// </summary>
        public string GetMachineSID()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetMachineSID"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetMachineSID.
        /// </summary>
        public async Task<string> GetMachineSIDAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetMachineSID"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends licenseXml as the bare body string. The method neither parses nor validates the
        /// XML, and an empty or null string is forwarded as given. The int result is returned as
        /// received.
        /// </summary>
        public int SetLicense(string licenseXml)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetLicense"),
					 licenseXml, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async SetLicense with the same bare-string body.
        /// </summary>
        public async Task<int> SetLicenseAsync(string licenseXml)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetLicense"),
					 licenseXml, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Takes no arguments and posts Empty. Its int result is returned without interpretation,
        /// so callers cannot tell from this code alone whether a license existed.
        /// </summary>
        public int DeleteLicense()
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/DeleteLicense"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable DeleteLicense.
        /// </summary>
        public async Task<int> DeleteLicenseAsync()
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/DeleteLicense"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns a LicenseCommonSettings object. SetLicenseCommonSettings accepts the same type,
        /// so a fetched instance can be edited and passed back unchanged in shape.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings GetLicenseCommonSettings()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings, object>(
					EnviromentHelper.GetUri("esSystem/GetLicenseCommonSettings"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetLicenseCommonSettings.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings> GetLicenseCommonSettingsAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings, object>(
					EnviromentHelper.GetUri("esSystem/GetLicenseCommonSettings"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the settings object itself as the body, not wrapped in a named field, and returns
        /// the int Data.
        /// </summary>
        public int SetLicenseCommonSettings(TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings commonSettings)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetLicenseCommonSettings"),
					 commonSettings, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable SetLicenseCommonSettings with the same unwrapped body.
        /// </summary>
        public async Task<int> SetLicenseCommonSettingsAsync(TalleRex.EnterpriseServer.Base.System.LicenseCommonSettings commonSettings)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetLicenseCommonSettings"),
					 commonSettings, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Posts the same kind of bare licenseXml body as SetLicense but to its own address. The
        /// two differ only in that address, so passing a string here stores nothing that this code
        /// can see.
        /// </summary>
        public int VerifyLicense(string licenseXml)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/VerifyLicense"),
					 licenseXml, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async VerifyLicense. The int result is returned as received.
        /// </summary>
        public async Task<int> VerifyLicenseAsync(string licenseXml)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/VerifyLicense"),
					 licenseXml, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the LicenseFile object as the body and returns the string Data.
        /// RequestPremiumLicense differs only in its address.
        /// </summary>
        public string RequestFreeLicense(TalleRex.EnterpriseServer.Base.Licensing.LicenseFile licenseFile)
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/RequestFreeLicense"),
					 licenseFile, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable RequestFreeLicense with the same LicenseFile body.
        /// </summary>
        public async Task<string> RequestFreeLicenseAsync(TalleRex.EnterpriseServer.Base.Licensing.LicenseFile licenseFile)
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/RequestFreeLicense"),
					 licenseFile, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Uses the same body type and return type as RequestFreeLicense. Only the path segment
        /// after esSystem/ changes.
        /// </summary>
        public string RequestPremiumLicense(TalleRex.EnterpriseServer.Base.Licensing.LicenseFile licenseFile)
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/RequestPremiumLicense"),
					 licenseFile, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of RequestPremiumLicense.
        /// </summary>
        public async Task<string> RequestPremiumLicenseAsync(TalleRex.EnterpriseServer.Base.Licensing.LicenseFile licenseFile)
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/RequestPremiumLicense"),
					 licenseFile, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Posts Empty and returns a string rather than an int, unlike SetLicense and
        /// DeleteLicense.
        /// </summary>
        public string UpdateLicense()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/UpdateLicense"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable UpdateLicense.
        /// </summary>
        public async Task<string> UpdateLicenseAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/UpdateLicense"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless string getter. Its result is passed through unchanged.
        /// </summary>
        public string GetExisted()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetExisted"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetExisted.
        /// </summary>
        public async Task<string> GetExistedAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetExisted"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends sid as a bare string body. The same body shape is used by IsTrialLicenseUsed, so a
        /// single value can feed both calls.
        /// </summary>
        public string GetBillingUrl(string sid)
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetBillingUrl"),
					 sid, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetBillingUrl. The returned string is not checked or parsed as a URI here.
        /// </summary>
        public async Task<string> GetBillingUrlAsync(string sid)
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetBillingUrl"),
					 sid, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless string getter with an Empty body.
        /// </summary>
        public string GetDefaultFreeTemplate()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultFreeTemplate"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetDefaultFreeTemplate.
        /// </summary>
        public async Task<string> GetDefaultFreeTemplateAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDefaultFreeTemplate"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Posts the bare sid string and returns a plain bool. A null or empty sid is forwarded
        /// without any local check.
        /// </summary>
        public bool IsTrialLicenseUsed(string sid)
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsTrialLicenseUsed"),
					 sid, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable IsTrialLicenseUsed.
        /// </summary>
        public async Task<bool> IsTrialLicenseUsedAsync(string sid)
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsTrialLicenseUsed"),
					 sid, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns the version as a string. Nothing here parses it, so any comparison with
        /// GetDatabaseVersionNumber is up to the caller.
        /// </summary>
        public string GetLatestVersionNumber()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetLatestVersionNumber"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetLatestVersionNumber.
        /// </summary>
        public async Task<string> GetLatestVersionNumberAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetLatestVersionNumber"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool query. The result is the server's answer and is not derived from
        /// other calls in this class.
        /// </summary>
        public bool AnyComponentDifferentVersion()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/AnyComponentDifferentVersion"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable AnyComponentDifferentVersion.
        /// </summary>
        public async Task<bool> AnyComponentDifferentVersionAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/AnyComponentDifferentVersion"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the version string as the whole body. The result type is DateTime?, so a
        /// successful call can still return null, unlike GetCurrentBuildDate, whose DateTime cannot
        /// be null.
        /// </summary>
        public System.DateTime? GetBuildDate(string version)
        {
			ApiResponse<System.DateTime?> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<System.DateTime?, object>(
					EnviromentHelper.GetUri("esSystem/GetBuildDate"),
					 version, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form that keeps the nullable date. Callers need to check for a missing value
        /// before using it.
        /// </summary>
        public async Task<System.DateTime?> GetBuildDateAsync(string version)
        {
			ApiResponse<System.DateTime?> response = await SendPostRequestAsync<System.DateTime?, object>(
					EnviromentHelper.GetUri("esSystem/GetBuildDate"),
					 version, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless string getter for a version number, which is returned unparsed.
        /// </summary>
        public string GetDatabaseVersionNumber()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDatabaseVersionNumber"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetDatabaseVersionNumber.
        /// </summary>
        public async Task<string> GetDatabaseVersionNumberAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetDatabaseVersionNumber"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns a non-nullable DateTime from an Empty body. Because the value type cannot hold
        /// null, callers receive whatever date Data holds.
        /// </summary>
        public System.DateTime GetCurrentBuildDate()
        {
			ApiResponse<System.DateTime> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<System.DateTime, object>(
					EnviromentHelper.GetUri("esSystem/GetCurrentBuildDate"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetCurrentBuildDate with the same non-nullable result.
        /// </summary>
        public async Task<System.DateTime> GetCurrentBuildDateAsync()
        {
			ApiResponse<System.DateTime> response = await SendPostRequestAsync<System.DateTime, object>(
					EnviromentHelper.GetUri("esSystem/GetCurrentBuildDate"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends a single ServerMachine as the body and receives an array of the same type. The
        /// passed-in instance is not modified by this method.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[] GetServerMachines(TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine portal)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[], object>(
					EnviromentHelper.GetUri("esSystem/GetServerMachines"),
					 portal, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetServerMachines with the same single-object body.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[]> GetServerMachinesAsync(TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine portal)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine[], object>(
					EnviromentHelper.GetUri("esSystem/GetServerMachines"),
					 portal, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Uses the non-generic SendPostRequestAsync, so the response carries no Data and the
        /// method returns once IsSuccess is true. serverIds is one string; this code does no
        /// joining or splitting, so the caller must match the format the server expects.
        /// </summary>
        public void Upgrade(string serverIds, bool autoDisableMaintenance)
        {
			// Declared as the untyped ApiResponse because this overload of SendPostRequestAsync
			// takes no result type argument.
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/Upgrade"),
					 new  {serverIds= serverIds, autoDisableMaintenance= autoDisableMaintenance}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async Upgrade. Completion of the returned task means only that the request succeeded.
        /// This method does not poll for any later progress.
        /// </summary>
        public async Task UpgradeAsync(string serverIds, bool autoDisableMaintenance)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/Upgrade"),
					 new  {serverIds= serverIds, autoDisableMaintenance= autoDisableMaintenance}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Posts Empty and returns nothing, so the only success signal is the absence of an
        /// exception.
        /// </summary>
        public void ForceStop()
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/ForceStop"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable ForceStop. A failed response faults the task instead of returning quietly.
        /// </summary>
        public async Task ForceStopAsync()
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/ForceStop"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Returns the TaskLogDetails array from Data unchanged. An empty or null array from a
        /// successful response is passed through as is.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.System.TaskLogDetails[] GetLastUpdateLog()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.TaskLogDetails[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.TaskLogDetails[], object>(
					EnviromentHelper.GetUri("esSystem/GetLastUpdateLog"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetLastUpdateLog.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.System.TaskLogDetails[]> GetLastUpdateLogAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.TaskLogDetails[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.TaskLogDetails[], object>(
					EnviromentHelper.GetUri("esSystem/GetLastUpdateLog"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// The plain int serverId is the entire body. There is no range check, so 0 or a negative
        /// id is forwarded unchanged. The result is typed InstallerLogEntry from the providers
        /// namespace.
        /// </summary>
        public TalleRex.Providers.Base.Core.InstallerLogEntry GetInstallationLog(int serverId)
        {
			ApiResponse<TalleRex.Providers.Base.Core.InstallerLogEntry> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.Providers.Base.Core.InstallerLogEntry, object>(
					EnviromentHelper.GetUri("esSystem/GetInstallationLog"),
					 serverId, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetInstallationLog with the same bare-int body.
        /// </summary>
        public async Task<TalleRex.Providers.Base.Core.InstallerLogEntry> GetInstallationLogAsync(int serverId)
        {
			ApiResponse<TalleRex.Providers.Base.Core.InstallerLogEntry> response = await SendPostRequestAsync<TalleRex.Providers.Base.Core.InstallerLogEntry, object>(
					EnviromentHelper.GetUri("esSystem/GetInstallationLog"),
					 serverId, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns a MaintenanceMode object. SetMaintenanceMode takes the same type as its body.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.System.MaintenanceMode GetMaintenanceMode()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.MaintenanceMode> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.MaintenanceMode, object>(
					EnviromentHelper.GetUri("esSystem/GetMaintenanceMode"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetMaintenanceMode.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.System.MaintenanceMode> GetMaintenanceModeAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.System.MaintenanceMode> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.MaintenanceMode, object>(
					EnviromentHelper.GetUri("esSystem/GetMaintenanceMode"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the MaintenanceMode object itself as the body and returns the int Data unchanged.
        /// </summary>
        public int SetMaintenanceMode(TalleRex.EnterpriseServer.Base.System.MaintenanceMode mode)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetMaintenanceMode"),
					 mode, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable SetMaintenanceMode with the same unwrapped body.
        /// </summary>
        public async Task<int> SetMaintenanceModeAsync(TalleRex.EnterpriseServer.Base.System.MaintenanceMode mode)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetMaintenanceMode"),
					 mode, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool getter. It pairs with SetVerboseServerCheck, which returns nothing,
        /// so this call is the only way shown to read the value back.
        /// </summary>
        public bool GetVerboseServerCheck()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/GetVerboseServerCheck"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetVerboseServerCheck.
        /// </summary>
        public async Task<bool> GetVerboseServerCheckAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/GetVerboseServerCheck"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the bool verbose as the bare body through the non-generic overload. It returns
        /// nothing, so a caller that needs the stored value afterwards must call
        /// GetVerboseServerCheck.
        /// </summary>
        public void SetVerboseServerCheck(bool verbose)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SetVerboseServerCheck"),
					 verbose, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable SetVerboseServerCheck with the same bare-bool body.
        /// </summary>
        public async Task SetVerboseServerCheckAsync(bool verbose)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SetVerboseServerCheck"),
					 verbose, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Returns a string, not a bool. No conversion is applied, so callers compare the text
        /// themselves.
        /// </summary>
        public string GetNeedUpdateDashboard()
        {
			ApiResponse<string> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetNeedUpdateDashboard"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetNeedUpdateDashboard.
        /// </summary>
        public async Task<string> GetNeedUpdateDashboardAsync()
        {
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(
					EnviromentHelper.GetUri("esSystem/GetNeedUpdateDashboard"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// needUpdate is a string, matching the getter's return type. The value goes out as the
        /// bare body, and the int result is returned unchanged.
        /// </summary>
        public int SetNeedUpdateDashboard(string needUpdate)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetNeedUpdateDashboard"),
					 needUpdate, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable SetNeedUpdateDashboard.
        /// </summary>
        public async Task<int> SetNeedUpdateDashboardAsync(string needUpdate)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetNeedUpdateDashboard"),
					 needUpdate, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool query with an Empty body. The result is the server's answer and is
        /// returned directly.
        /// </summary>
        public bool CheckHasCryptoKeyForUpgrade()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckHasCryptoKeyForUpgrade"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of CheckHasCryptoKeyForUpgrade.
        /// </summary>
        public async Task<bool> CheckHasCryptoKeyForUpgradeAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckHasCryptoKeyForUpgrade"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns a ProxySettings object from the providers namespace. SetProxySettings accepts
        /// the same type.
        /// </summary>
        public TalleRex.Providers.Base.Common.ProxySettings GetProxySettings()
        {
			ApiResponse<TalleRex.Providers.Base.Common.ProxySettings> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.Providers.Base.Common.ProxySettings, object>(
					EnviromentHelper.GetUri("esSystem/GetProxySettings"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetProxySettings.
        /// </summary>
        public async Task<TalleRex.Providers.Base.Common.ProxySettings> GetProxySettingsAsync()
        {
			ApiResponse<TalleRex.Providers.Base.Common.ProxySettings> response = await SendPostRequestAsync<TalleRex.Providers.Base.Common.ProxySettings, object>(
					EnviromentHelper.GetUri("esSystem/GetProxySettings"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends the ProxySettings object as the unwrapped body and returns the int Data.
        /// </summary>
        public int SetProxySettings(TalleRex.Providers.Base.Common.ProxySettings proxySettings)
        {
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetProxySettings"),
					 proxySettings, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async SetProxySettings with the same body shape.
        /// </summary>
        public async Task<int> SetProxySettingsAsync(TalleRex.Providers.Base.Common.ProxySettings proxySettings)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/SetProxySettings"),
					 proxySettings, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool query. A false answer comes from the server, because failures throw
        /// before the return.
        /// </summary>
        public bool MasterKeyExists()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/MasterKeyExists"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable MasterKeyExists.
        /// </summary>
        public async Task<bool> MasterKeyExistsAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/MasterKeyExists"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Bool query with an Empty body. It is independent of MasterKeyExists, and this code never
        /// combines the two answers.
        /// </summary>
        public bool IsMasterKeyEncryptedByServer()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsMasterKeyEncryptedByServer"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of IsMasterKeyEncryptedByServer.
        /// </summary>
        public async Task<bool> IsMasterKeyEncryptedByServerAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsMasterKeyEncryptedByServer"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool query returned as received.
        /// </summary>
        public bool IsSQLEncryptionConverted()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsSQLEncryptionConverted"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable IsSQLEncryptionConverted.
        /// </summary>
        public async Task<bool> IsSQLEncryptionConvertedAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsSQLEncryptionConverted"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// password is posted as the bare body string through the non-generic overload. Since
        /// nothing is returned, success is known only from the absence of an exception.
        /// </summary>
        public void CreateMasterKey(string password)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/CreateMasterKey"),
					 password, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async CreateMasterKey with the same bare-string body.
        /// </summary>
        public async Task CreateMasterKeyAsync(string password)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/CreateMasterKey"),
					 password, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Posts Empty and returns nothing. The caller learns nothing about what changed beyond the
        /// call's success.
        /// </summary>
        public void ConvertEncrypteds()
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/ConvertEncrypteds"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable ConvertEncrypteds.
        /// </summary>
        public async Task ConvertEncryptedsAsync()
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/ConvertEncrypteds"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// fileName and password travel together in one anonymous body. fileName is a plain string
        /// and is never opened or checked locally.
        /// </summary>
        public void BackupMasterKey(string fileName, string password)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/BackupMasterKey"),
					 new { fileName= fileName, password= password}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async BackupMasterKey. It must build the same two-field body as the blocking overload.
        /// </summary>
        public async Task BackupMasterKeyAsync(string fileName, string password)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/BackupMasterKey"),
					 new { fileName= fileName, password= password}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Sends three strings as named fields. Because all three share one type, swapping
        /// decryptPassword and newRecoveryPassword at the call site still compiles, and the values
        /// are then sent under the wrong names.
        /// </summary>
        public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/RestoreMasterKey"),
					 new { fileName= fileName, decryptPassword= decryptPassword, newRecoveryPassword= newRecoveryPassword}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable RestoreMasterKey with the same three-field body.
        /// </summary>
        public async Task RestoreMasterKeyAsync(string fileName, string decryptPassword, string newRecoveryPassword)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/RestoreMasterKey"),
					 new { fileName= fileName, decryptPassword= decryptPassword, newRecoveryPassword= newRecoveryPassword}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Posts the bare password string. This differs from RestoreMasterKey, which wraps its
        /// arguments with a file name.
        /// </summary>
        public void RestoreMasterKeyWithPassword(string password)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/RestoreMasterKeyWithPassword"),
					 password, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async form of RestoreMasterKeyWithPassword.
        /// </summary>
        public async Task RestoreMasterKeyWithPasswordAsync(string password)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/RestoreMasterKeyWithPassword"),
					 password, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// oldPassword and newPassword are both strings in one anonymous body. Passing them in
        /// reversed order compiles and sends them reversed.
        /// </summary>
        public void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/ResetRecoveryPassword"),
					 new { oldPassword= oldPassword, newPassword= newPassword}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable ResetRecoveryPassword that keeps the same field names and order.
        /// </summary>
        public async Task ResetRecoveryPasswordAsync(string oldPassword, string newPassword)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/ResetRecoveryPassword"),
					 new { oldPassword= oldPassword, newPassword= newPassword}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Parameterless bool query. This code neither waits for nor starts any encryption work.
        /// </summary>
        public bool IsMoreFieldsEncrypted()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsMoreFieldsEncrypted"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of IsMoreFieldsEncrypted.
        /// </summary>
        public async Task<bool> IsMoreFieldsEncryptedAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsMoreFieldsEncrypted"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Posts Empty and returns nothing. Completion of this method says nothing about when any
        /// work it triggers ends, and IsEncryptMoreFieldsRunning is a separate call.
        /// </summary>
        public void EncryptMoreFields()
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/EncryptMoreFields"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable EncryptMoreFields. The returned task completes once the response has been
        /// checked.
        /// </summary>
        public async Task EncryptMoreFieldsAsync()
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/EncryptMoreFields"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Bool query with an Empty body. Repeated calls simply repeat the request; no result is
        /// cached here.
        /// </summary>
        public bool IsEncryptMoreFieldsRunning()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsEncryptMoreFieldsRunning"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of IsEncryptMoreFieldsRunning.
        /// </summary>
        public async Task<bool> IsEncryptMoreFieldsRunningAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/IsEncryptMoreFieldsRunning"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Parameterless bool query returned as received.
        /// </summary>
        public bool AreAllPasswordsSalted()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/AreAllPasswordsSalted"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable AreAllPasswordsSalted.
        /// </summary>
        public async Task<bool> AreAllPasswordsSaltedAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/AreAllPasswordsSalted"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Posts Empty and returns nothing. To learn the outcome, a caller must ask again through
        /// AreAllPasswordsSalted.
        /// </summary>
        public void SaltAllPasswords()
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SaltAllPasswords"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async SaltAllPasswords.
        /// </summary>
        public async Task SaltAllPasswordsAsync()
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SaltAllPasswords"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Bool query with an Empty body. It is separate from CheckSmtpRefreshToken, which posts to
        /// its own address.
        /// </summary>
        public bool HasSmtpRefreshToken()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/HasSmtpRefreshToken"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable HasSmtpRefreshToken.
        /// </summary>
        public async Task<bool> HasSmtpRefreshTokenAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/HasSmtpRefreshToken"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// accountName and refreshToken are both strings sent as named fields. Swapped arguments
        /// compile and are sent swapped. Nothing is returned.
        /// </summary>
        public void SaveSmtpRefreshToken(string accountName, string refreshToken)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SaveSmtpRefreshToken"),
					 new  {accountName= accountName, refreshToken= refreshToken}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async SaveSmtpRefreshToken with the same two-field body.
        /// </summary>
        public async Task SaveSmtpRefreshTokenAsync(string accountName, string refreshToken)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SaveSmtpRefreshToken"),
					 new  {accountName= accountName, refreshToken= refreshToken}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Parameterless bool query at its own address, independent of HasSmtpRefreshToken.
        /// </summary>
        public bool CheckSmtpRefreshToken()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckSmtpRefreshToken"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable CheckSmtpRefreshToken.
        /// </summary>
        public async Task<bool> CheckSmtpRefreshTokenAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CheckSmtpRefreshToken"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// The parameter order is secret first, then clientId, in both the signature and the body.
        /// Callers passing positionally must follow that order, because both are strings.
        /// </summary>
        public void SaveSmtpClientSecret(string secret, string clientId)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SaveSmtpClientSecret"),
					 new  {secret= secret, clientId= clientId}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Async SaveSmtpClientSecret that keeps the same field order and names.
        /// </summary>
        public async Task SaveSmtpClientSecretAsync(string secret, string clientId)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SaveSmtpClientSecret"),
					 new  {secret= secret, clientId= clientId}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Parameterless bool query returned unchanged.
        /// </summary>
        public bool HasSmtpClientSecret()
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/HasSmtpClientSecret"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable HasSmtpClientSecret.
        /// </summary>
        public async Task<bool> HasSmtpClientSecretAsync()
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/HasSmtpClientSecret"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends authorizationCode and redirectUri as named fields and returns a bool. A false
        /// result is a successful answer, while a failed request throws.
        /// </summary>
        public bool CompleteSmtpAuthorization(string authorizationCode, string redirectUri)
        {
			ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CompleteSmtpAuthorization"),
					 new { authorizationCode= authorizationCode, redirectUri= redirectUri}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async CompleteSmtpAuthorization with the same two-field body.
        /// </summary>
        public async Task<bool> CompleteSmtpAuthorizationAsync(string authorizationCode, string redirectUri)
        {
			ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
					EnviromentHelper.GetUri("esSystem/CompleteSmtpAuthorization"),
					 new { authorizationCode= authorizationCode, redirectUri= redirectUri}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns an AuditLogMigrationStateDto read from Data without a null check.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationStateDto GetAuditLogMigrationState()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationStateDto> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationStateDto, object>(
					EnviromentHelper.GetUri("esSystem/GetAuditLogMigrationState"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Awaitable GetAuditLogMigrationState.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationStateDto> GetAuditLogMigrationStateAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationStateDto> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationStateDto, object>(
					EnviromentHelper.GetUri("esSystem/GetAuditLogMigrationState"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Returns an AuditLogMigrationLastRunInfoDto from an Empty body and passes it through
        /// unchanged.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationLastRunInfoDto GetAuditLogMigrationLastRun()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationLastRunInfoDto> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationLastRunInfoDto, object>(
					EnviromentHelper.GetUri("esSystem/GetAuditLogMigrationLastRun"),
					 new Empty(), true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async form of GetAuditLogMigrationLastRun.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationLastRunInfoDto> GetAuditLogMigrationLastRunAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationLastRunInfoDto> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Log.AuditLogMigrationLastRunInfoDto, object>(
					EnviromentHelper.GetUri("esSystem/GetAuditLogMigrationLastRun"),
					 new Empty(), true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        
        /// <summary>
        /// Sends three values in one body and returns nothing. batchSize and batchPauseMs have no
        /// range checks, so 0 or negative values reach the server unchanged. StartAuditLogMigration
        /// builds an identical body; for example, ("_a", 1000, 250) yields the same three fields in
        /// both calls.
        /// </summary>
        public void SyncAuditLogTaskParameters(string dbSuffix, int batchSize, int batchPauseMs)
        {
			ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SyncAuditLogTaskParameters"),
					 new { dbSuffix= dbSuffix, batchSize= batchSize, batchPauseMs= batchPauseMs}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        /// <summary>
        /// Awaitable SyncAuditLogTaskParameters with the same three-field body.
        /// </summary>
        public async Task SyncAuditLogTaskParametersAsync(string dbSuffix, int batchSize, int batchPauseMs)
        {
			var response = await SendPostRequestAsync(
					EnviromentHelper.GetUri("esSystem/SyncAuditLogTaskParameters"),
					 new { dbSuffix= dbSuffix, batchSize= batchSize, batchPauseMs= batchPauseMs}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}
        }
        
        /// <summary>
        /// Uses the same three fields as SyncAuditLogTaskParameters but reads an int from Data.
        /// Nothing here requires the sync call to run first.
        /// </summary>
        public int StartAuditLogMigration(string dbSuffix, int batchSize, int batchPauseMs)
        {
			// The anonymous object keeps dbSuffix, batchSize and batchPauseMs in parameter order.
			// A null dbSuffix is forwarded as given.
			ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync( () => SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/StartAuditLogMigration"),
					 new { dbSuffix= dbSuffix, batchSize= batchSize, batchPauseMs= batchPauseMs}, true, default));;

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
        /// <summary>
        /// Async StartAuditLogMigration. It returns the int Data once the response has been
        /// checked, and faults the task on failure.
        /// </summary>
        public async Task<int> StartAuditLogMigrationAsync(string dbSuffix, int batchSize, int batchPauseMs)
        {
			ApiResponse<int> response = await SendPostRequestAsync<int, object>(
					EnviromentHelper.GetUri("esSystem/StartAuditLogMigration"),
					 new { dbSuffix= dbSuffix, batchSize= batchSize, batchPauseMs= batchPauseMs}, true, default);

			if (!response.IsSuccess) {
				throw response.GetException();
			}

			return response.Data;
        }
    }
}
