/*
 * Exposes each domain-registrar operation of the enterprise server as a pair of client methods,
 * one blocking and one awaitable, that send the same POST request. Every method builds its
 * endpoint from the prefix esDomainRegistrar/ plus the operation name through
 * EnviromentHelper.GetUri. It packs its arguments into a request body and passes both, with a
 * third argument of true, to the inherited SendPostRequestAsync. The response's IsSuccess flag
 * decides the outcome: on failure the method throws what GetException returns, otherwise it
 * returns Data or nothing. Some calls are keyed by packageId plus a domain id, others by
 * cynedexDomainId.
 */
using System;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// Declares no fields, so every request goes through members inherited from ServiceProxy. Each
	/// synchronous method differs from its Async twin only in routing the request through
	/// AsyncHelpers.RunSync, so an endpoint name or body shape must be changed in both of them.
	/// </summary>
	public class esDomainRegistrar : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// The body is an anonymous object whose property names, env and settings, are taken from
		/// the parameter names. Renaming a parameter therefore renames the field the server
		/// receives.
		/// </summary>
		public void TestSettings(TalleRex.Providers.Base.DomainRegistrar.DomainRegistrarEnv env, TalleRex.Providers.Base.DomainRegistrar.Godaddy.GodaddySettings settings)
		{
			// The request is wrapped in a lambda so that RunSync starts it. IsSuccess is read
			// synchronously on the next line, so this method does not return until the request has
			// finished.
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/TestSettings"),
				new { env, settings },
				true));
			
			// A failed test shows up only as an exception; with no return value, a normal return
			// is the sole sign of success.
			if (!apiResponse.IsSuccess)
			{
				// The exception object comes from the response, so its type and message depend on
				// GetException, not on this method.
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Uses the same endpoint and body as TestSettings; awaiting replaces RunSync, so a caller
		/// on an async path does not block a thread.
		/// </summary>
		public async System.Threading.Tasks.Task TestSettingsAsync(TalleRex.Providers.Base.DomainRegistrar.DomainRegistrarEnv env, TalleRex.Providers.Base.DomainRegistrar.Godaddy.GodaddySettings settings)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/TestSettings"),
				new { env, settings },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// userId and the two boolean flags are sent beside settings in the same body. This method
		/// does not inspect or clear any field of settings because of those flags.
		/// </summary>
		public void TestStoredSettings(int userId, TalleRex.Providers.Base.DomainRegistrar.DomainRegistrarEnv env, TalleRex.Providers.Base.DomainRegistrar.Godaddy.GodaddySettings settings, bool useExistingApiKey, bool useExistingApiSecret)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/TestStoredSettings"),
				new { userId, env, settings, useExistingApiKey, useExistingApiSecret },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Awaitable twin of TestStoredSettings with an identical five-key body.
		/// </summary>
		public async System.Threading.Tasks.Task TestStoredSettingsAsync(int userId, TalleRex.Providers.Base.DomainRegistrar.DomainRegistrarEnv env, TalleRex.Providers.Base.DomainRegistrar.Godaddy.GodaddySettings settings, bool useExistingApiKey, bool useExistingApiSecret)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/TestStoredSettings"),
				new { userId, env, settings, useExistingApiKey, useExistingApiSecret },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Uses the two-type-argument overload: DomainAvailableResult is the type read back as
		/// Data, and object matches the anonymous body. forTransfer is sent as given, alongside
		/// packageId and domain.
		/// </summary>
		public TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAvailableResult, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/CheckDomain"),
				new { packageId, domain, forTransfer },
				true));
			
			// Data is reached only when IsSuccess is true; on failure the method leaves through
			// the throw instead.
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			// Data is returned without a null check, so a caller cannot count on a non-null result
			// from this code alone.
			return apiResponse.Data;
		}

		/// <summary>
		/// Returns the same Data through the Task once the awaited request completes.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAvailableResult> CheckDomainAsync(int packageId, string domain, bool forTransfer)
		{
			var apiResponse = await SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAvailableResult, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/CheckDomain"),
				new { packageId, domain, forTransfer },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// The result of the validation is reported only as success or a thrown exception, so a
		/// caller that wants a yes/no answer must catch the exception.
		/// </summary>
		public void ValidateContactByPackageId(int packageId, string domain)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/ValidateContactByPackageId"),
				new { packageId, domain },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task ValidateContactByPackageIdAsync(int packageId, string domain)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/ValidateContactByPackageId"),
				new { packageId, domain },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// The body keys are packageId, domain, forTranfer and authCode, exactly as the parameters
		/// are spelled. A rename here changes the payload key, which the receiving side must match.
		/// </summary>
		public void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/ValidateDomainPurchase"),
				new { packageId, domain, forTranfer, authCode },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Same four-key body as the blocking version; keep the spellings identical in both.
		/// </summary>
		public async System.Threading.Tasks.Task ValidateDomainPurchaseAsync(int packageId, string domain, bool forTranfer, string authCode)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/ValidateDomainPurchase"),
				new { packageId, domain, forTranfer, authCode },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Sends the package id and password together in one body; neither value is checked for
		/// null or empty before sending.
		/// </summary>
		public void CreateOrUpdateShopper(int packageId, string password)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/CreateOrUpdateShopper"),
				new { packageId, password },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task CreateOrUpdateShopperAsync(int packageId, string password)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/CreateOrUpdateShopper"),
				new { packageId, password },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Looks up a domain by the pair {packageId, id}. The result type DomainRegistrarDomain
		/// comes from the Base.DomainRegistrar namespace imported at the top.
		/// </summary>
		public DomainRegistrarDomain GetRegistredDomain(int packageId, int id)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainRegistrarDomain, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomain"),
				new { packageId, id },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<DomainRegistrarDomain> GetRegistredDomainAsync(int packageId, int id)
		{
			var apiResponse = await SendPostRequestAsync<DomainRegistrarDomain, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomain"),
				new { packageId, id },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Same result type as GetRegistredDomain, but the domain is found by its name string
		/// instead of an int id.
		/// </summary>
		public DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainRegistrarDomain, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomainByName"),
				new { packageId, name },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<DomainRegistrarDomain> GetRegistredDomainByNameAsync(int packageId, string name)
		{
			var apiResponse = await SendPostRequestAsync<DomainRegistrarDomain, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomainByName"),
				new { packageId, name },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Unlike most calls here, the body is the bare int id rather than an object with an id
		/// property. The result type is int?, so a caller must handle a null value as well as a
		/// thrown failure.
		/// </summary>
		public int? GetRegistredDomainIdByCynedexDomainId(int id)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int?, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomainIdByCynedexDomainId"),
				id,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			// A null Data is returned as null, which is a separate outcome from the exception path
			// above.
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<int?> GetRegistredDomainIdByCynedexDomainIdAsync(int id)
		{
			var apiResponse = await SendPostRequestAsync<int?, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomainIdByCynedexDomainId"),
				id,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Uses the overload with a single type argument, int, which matches the bare packageId
		/// body. No Data is read, so the only outcomes are success or a thrown exception.
		/// </summary>
		public void UpdateShopperInfo(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateShopperInfo"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task UpdateShopperInfoAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<int>(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateShopperInfo"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// The bare packageId is the whole body, and the answer comes back as a bool in Data. A
		/// false result and a failed request are different outcomes, since only the failure throws.
		/// </summary>
		public bool ShopperExists(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/ShopperExists"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<bool> ShopperExistsAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/ShopperExists"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Same shape as ShopperExists against its own endpoint: a bare packageId goes in and a
		/// bool comes out.
		/// </summary>
		public bool ServiceExists(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/ServiceExists"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<bool> ServiceExistsAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/ServiceExists"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Returns the array from Data as received; this method neither copies it nor replaces a
		/// null array with an empty one.
		/// </summary>
		public DomainRegistrarDomain[] GetRegistredDomains(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainRegistrarDomain[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomains"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<DomainRegistrarDomain[]> GetRegistredDomainsAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<DomainRegistrarDomain[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomains"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// All eight arguments go out as one flat body, with contact carried as a nested property.
		/// periodYears and subscriptionId are plain ints sent without any range check, so a value
		/// such as 0 or -1 reaches the server unchanged.
		/// </summary>
		public void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contact, bool enableLocalDns, int subscriptionId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/RegisterDomain"),
				new { packageId, domain, autoRenew, periodYears, privacy, contact, enableLocalDns, subscriptionId },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Sends the same eight keys as RegisterDomain; both must change together if the server's
		/// parameters change.
		/// </summary>
		public async System.Threading.Tasks.Task RegisterDomainAsync(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contact, bool enableLocalDns, int subscriptionId)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/RegisterDomain"),
				new { packageId, domain, autoRenew, periodYears, privacy, contact, enableLocalDns, subscriptionId },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// The domain is identified by domainid, with a lower-case d, and that spelling becomes the
		/// body key. DeletePrivacy uses the same key.
		/// </summary>
		public void OrderPrivacy(int packageId, int domainid)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/OrderPrivacy"),
				new { packageId, domainid },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task OrderPrivacyAsync(int packageId, int domainid)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/OrderPrivacy"),
				new { packageId, domainid },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Counterpart of OrderPrivacy with an identical {packageId, domainid} body; only the
		/// endpoint name differs.
		/// </summary>
		public void DeletePrivacy(int packageId, int domainid)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/DeletePrivacy"),
				new { packageId, domainid },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task DeletePrivacyAsync(int packageId, int domainid)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/DeletePrivacy"),
				new { packageId, domainid },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// period is forwarded without being checked against anything on this side.
		/// </summary>
		public void OrderRenewal(int packageId, int domainid, int period)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/OrderRenewal"),
				new { packageId, domainid, period },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task OrderRenewalAsync(int packageId, int domainid, int period)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/OrderRenewal"),
				new { packageId, domainid, period },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// A bare packageId goes in and an int array comes out, returned exactly as the server sent
		/// it.
		/// </summary>
		public int[] GetAvailablePeriods(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAvailablePeriods"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<int[]> GetAvailablePeriodsAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<int[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAvailablePeriods"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Carries a body much like RegisterDomain's, plus authInfo. Its keys come from these
		/// parameter names, so the server receives period and renewAuto here, not periodYears and
		/// autoRenew as in RegisterDomain.
		/// </summary>
		public void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/OrderDomainTransfer"),
				new { packageId, domain, period, renewAuto, privacy, authInfo, subscriptionId },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task OrderDomainTransferAsync(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/OrderDomainTransfer"),
				new { packageId, domain, period, renewAuto, privacy, authInfo, subscriptionId },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// A bare packageId goes in and an array of TopLevelDomain comes out, without any filtering
		/// here.
		/// </summary>
		public TalleRex.Providers.Base.DomainRegistrar.Godaddy.TopLevelDomain[] GetAvailableTopLevelDomains(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.TopLevelDomain[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAvailableTopLevelDomains"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.DomainRegistrar.Godaddy.TopLevelDomain[]> GetAvailableTopLevelDomainsAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.TopLevelDomain[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAvailableTopLevelDomains"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// The privacy and forTransfer flags travel with the domain in one body, and the agreements
		/// array comes back in Data.
		/// </summary>
		public TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAgreement[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAgreements"),
				new { packageId, domain, privacy, forTransfer },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAgreement[]> GetAgreementsAsync(int packageId, string domain, bool privacy, bool forTransfer)
		{
			var apiResponse = await SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAgreement[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAgreements"),
				new { packageId, domain, privacy, forTransfer },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Sends the desired lock state rather than a toggle, so repeating the call with the same
		/// locked value sends an identical request.
		/// </summary>
		public void UpdateDomainLocked(int packageId, int domainid, bool locked)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateDomainLocked"),
				new { packageId, domainid, locked },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task UpdateDomainLockedAsync(int packageId, int domainid, bool locked)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateDomainLocked"),
				new { packageId, domainid, locked },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Like UpdateDomainLocked, this sends the target value, so renewAuto true always asks for
		/// auto-renewal on, whatever the current state.
		/// </summary>
		public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateDomainRenewAuto"),
				new { packageId, domainid, renewAuto },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task UpdateDomainRenewAutoAsync(int packageId, int domainid, bool renewAuto)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateDomainRenewAuto"),
				new { packageId, domainid, renewAuto },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// type, offset and limit are nullable and name is a reference, so any of the four may be
		/// null. They go into the body unchanged, with no defaults or client-side paging. For
		/// example, offset 20 and limit 10 are sent as those two numbers, and the returned array is
		/// not sliced here.
		/// </summary>
		public TalleRex.Providers.Base.DNS.DnsRecord[] GetDnsRecords(int packageId, int domainId, TalleRex.Providers.Base.DNS.DnsRecordType? type, string name, int? offset, int? limit)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.DNS.DnsRecord[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetDnsRecords"),
				new { packageId, domainId, type, name, offset, limit },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.DNS.DnsRecord[]> GetDnsRecordsAsync(int packageId, int domainId, TalleRex.Providers.Base.DNS.DnsRecordType? type, string name, int? offset, int? limit)
		{
			var apiResponse = await SendPostRequestAsync<TalleRex.Providers.Base.DNS.DnsRecord[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetDnsRecords"),
				new { packageId, domainId, type, name, offset, limit },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Sends the whole DnsRecord as a nested property and no record id. Update and Delete, by
		/// contrast, address a record by a string id.
		/// </summary>
		public void CreateRegistrarDnsRecord(int packageId, int domainId, TalleRex.Providers.Base.DNS.DnsRecord record)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/CreateRegistrarDnsRecord"),
				new { packageId, domainId, record },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task CreateRegistrarDnsRecordAsync(int packageId, int domainId, TalleRex.Providers.Base.DNS.DnsRecord record)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/CreateRegistrarDnsRecord"),
				new { packageId, domainId, record },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// The target record is named by the string id and its new content by record. id is a
		/// string here, while domainId is an int.
		/// </summary>
		public void UpdateRegistrarDnsRecord(int packageId, int domainId, string id, TalleRex.Providers.Base.DNS.DnsRecord record)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateRegistrarDnsRecord"),
				new { packageId, domainId, id, record },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task UpdateRegistrarDnsRecordAsync(int packageId, int domainId, string id, TalleRex.Providers.Base.DNS.DnsRecord record)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateRegistrarDnsRecord"),
				new { packageId, domainId, id, record },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// These calls use cynedexDomainId, not packageId plus a registrar domain id.
		/// GetRegistredDomainIdByCynedexDomainId maps one id to the other.
		/// </summary>
		public void UpdateNameServers(int cynedexDomainId, string[] nameServers)
		{
			// The name servers are sent as a string array property. Nothing here rejects an empty
			// array or null; either one goes into the body as is.
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateNameServers"),
				new { cynedexDomainId, nameServers },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task UpdateNameServersAsync(int cynedexDomainId, string[] nameServers)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateNameServers"),
				new { cynedexDomainId, nameServers },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Uses the key set of UpdateRegistrarDnsRecord minus record; the string id alone selects
		/// the entry.
		/// </summary>
		public void DeleteRegistrarDnsRecord(int packageId, int domainId, string id)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/DeleteRegistrarDnsRecord"),
				new { packageId, domainId, id },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task DeleteRegistrarDnsRecordAsync(int packageId, int domainId, string id)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/DeleteRegistrarDnsRecord"),
				new { packageId, domainId, id },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Takes only the package and domain ids and returns no records; reading the records takes
		/// a separate GetDnsRecords call.
		/// </summary>
		public void RefreshDomainDnsRecords(int packageId, int domainId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/RefreshDomainDnsRecords"),
				new { packageId, domainId },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task RefreshDomainDnsRecordsAsync(int packageId, int domainId)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/RefreshDomainDnsRecords"),
				new { packageId, domainId },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Keyed by name within a package, like GetRegistredDomainByName, and reports only success
		/// or a thrown failure.
		/// </summary>
		public void DeleteDomainByName(int packageId, string name)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/DeleteDomainByName"),
				new { packageId, name },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task DeleteDomainByNameAsync(int packageId, string name)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/DeleteDomainByName"),
				new { packageId, name },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Four Contact objects go out under distinct keys in a single request. Nothing here stops
		/// the same Contact instance from being passed for several roles; it is simply sent under
		/// each key.
		/// </summary>
		public void UpdateDomainContacts(int cynedexDomainId, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactRegistrant, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactAdmin, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactTech, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactBilling)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateDomainContacts"),
				new { cynedexDomainId, contactRegistrant, contactAdmin, contactTech, contactBilling },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task UpdateDomainContactsAsync(int cynedexDomainId, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactRegistrant, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactAdmin, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactTech, TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact contactBilling)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/UpdateDomainContacts"),
				new { cynedexDomainId, contactRegistrant, contactAdmin, contactTech, contactBilling },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Keyed by cynedexDomainId, and it returns the registrar-side type RegistredDomain rather
		/// than DomainRegistrarDomain.
		/// </summary>
		public TalleRex.Providers.Base.DomainRegistrar.Godaddy.RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
		{
			// The bare cynedexDomainId is the whole body, as with the other single-value calls.
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.RegistredDomain, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomainDirectly"),
				cynedexDomainId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.DomainRegistrar.Godaddy.RegistredDomain> GetRegistredDomainDirectlyAsync(int cynedexDomainId)
		{
			var apiResponse = await SendPostRequestAsync<TalleRex.Providers.Base.DomainRegistrar.Godaddy.RegistredDomain, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetRegistredDomainDirectly"),
				cynedexDomainId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Takes no packageId; the domain string alone is the body, and the bool answer comes back
		/// in Data.
		/// </summary>
		public bool DomainExists(string domain)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/DomainExists"),
				domain,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<bool> DomainExistsAsync(string domain)
		{
			var apiResponse = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/DomainExists"),
				domain,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Sends the array itself as the body, using the single-type-argument overload typed to
		/// PolicyTopLevelDoman[]. GetPolicyTopLevelDomains reads the same type back.
		/// </summary>
		public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PolicyTopLevelDoman[]>(
				EnviromentHelper.GetUri("esDomainRegistrar/SetPolicyTopLevelDomains"),
				domains,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task SetPolicyTopLevelDomainsAsync(PolicyTopLevelDoman[] domains)
		{
			var apiResponse = await SendPostRequestAsync<PolicyTopLevelDoman[]>(
				EnviromentHelper.GetUri("esDomainRegistrar/SetPolicyTopLevelDomains"),
				domains,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// Takes no arguments but still posts a body, the empty anonymous object, because every
		/// call in this class goes through the same POST helper, which takes a body argument.
		/// </summary>
		public PolicyTopLevelDoman[] GetPolicyTopLevelDomains()
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PolicyTopLevelDoman[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetPolicyTopLevelDomains"),
				new { },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<PolicyTopLevelDoman[]> GetPolicyTopLevelDomainsAsync()
		{
			var apiResponse = await SendPostRequestAsync<PolicyTopLevelDoman[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetPolicyTopLevelDomains"),
				new { },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// A bare packageId goes in and a bool comes out; false is a normal answer and does not
		/// throw.
		/// </summary>
		public bool AnyEcProduct(int packageId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/AnyEcProduct"),
				packageId,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<bool> AnyEcProductAsync(int packageId)
		{
			var apiResponse = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/AnyEcProduct"),
				packageId,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// planId may be null and is sent as is. The result uses the same PolicyTopLevelDoman type
		/// as the policy calls above.
		/// </summary>
		public PolicyTopLevelDoman[] GetEcProductTopLevelDomains(int packageId, int? planId)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PolicyTopLevelDoman[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetEcProductTopLevelDomains"),
				new { packageId, planId },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<PolicyTopLevelDoman[]> GetEcProductTopLevelDomainsAsync(int packageId, int? planId)
		{
			var apiResponse = await SendPostRequestAsync<PolicyTopLevelDoman[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetEcProductTopLevelDomains"),
				new { packageId, planId },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// topLevelDomainFlag is a long, unlike the int ids used elsewhere, and is sent unchanged;
		/// the int result comes back in Data.
		/// </summary>
		public int GetEcProductId(int packageId, long topLevelDomainFlag)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetEcProductId"),
				new { packageId, topLevelDomainFlag },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<int> GetEcProductIdAsync(int packageId, long topLevelDomainFlag)
		{
			var apiResponse = await SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetEcProductId"),
				new { packageId, topLevelDomainFlag },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Has no parameters, like GetPolicyTopLevelDomains, so it also posts an empty anonymous
		/// object.
		/// </summary>
		public TopLevelDomainProductInfo[] GetAllEcProducts()
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TopLevelDomainProductInfo[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAllEcProducts"),
				new { },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<TopLevelDomainProductInfo[]> GetAllEcProductsAsync()
		{
			var apiResponse = await SendPostRequestAsync<TopLevelDomainProductInfo[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetAllEcProducts"),
				new { },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// count is nullable and forwarded as given. This method does not trim the returned
		/// DomainPrice array to that count.
		/// </summary>
		public DomainPrice[] Suggest(int packageId, string query, int? count)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainPrice[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/Suggest"),
				new { packageId, query, count },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<DomainPrice[]> SuggestAsync(int packageId, string query, int? count)
		{
			var apiResponse = await SendPostRequestAsync<DomainPrice[], object>(
				EnviromentHelper.GetUri("esDomainRegistrar/Suggest"),
				new { packageId, query, count },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Single-domain counterpart of Suggest that returns one DomainPrice, which may be null
		/// since it is not checked here.
		/// </summary>
		public DomainPrice GetDomainPrice(int packageId, string domain)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainPrice, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetDomainPrice"),
				new { packageId, domain },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		public async System.Threading.Tasks.Task<DomainPrice> GetDomainPriceAsync(int packageId, string domain)
		{
			var apiResponse = await SendPostRequestAsync<DomainPrice, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetDomainPrice"),
				new { packageId, domain },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Keyed by cynedexDomainId like UpdateNameServers. The two flags are sent independently,
		/// so copyNsRecords goes out even when local is false.
		/// </summary>
		public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/SetLocalDns"),
				new { cynedexDomainId, local, copyNsRecords },
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		public async System.Threading.Tasks.Task SetLocalDnsAsync(int cynedexDomainId, bool local, bool copyNsRecords)
		{
			var apiResponse = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esDomainRegistrar/SetLocalDns"),
				new { cynedexDomainId, local, copyNsRecords },
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
		}

		/// <summary>
		/// The quota name string is the whole body, and the matching int id comes back in Data.
		/// </summary>
		public int GetQuotaIdByName(string quotaName)
		{
			var apiResponse = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetQuotaIdByName"),
				quotaName,
				true));
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}

		/// <summary>
		/// Awaitable twin of GetQuotaIdByName; it sends the same bare string body.
		/// </summary>
		public async System.Threading.Tasks.Task<int> GetQuotaIdByNameAsync(string quotaName)
		{
			var apiResponse = await SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esDomainRegistrar/GetQuotaIdByName"),
				quotaName,
				true);
			
			if (!apiResponse.IsSuccess)
			{
				throw apiResponse.GetException();
			}
			return apiResponse.Data;
		}
	}
}
