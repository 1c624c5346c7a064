/*
 * Connects hosting packages to an external domain registrar service and keeps the local domain
 * store and DNS zones in step with it. Nearly every registrar call goes through GetService or
 * GetServiceById, which build a fresh provider for the package's registrar service, pick test or
 * live settings, and translate SOAP faults into business errors. Registration and transfer first
 * create a local domain record, then order at the registrar, then save the registrar result, and
 * remove the local record again if a later step throws. DNS methods move name server and zone
 * records between the registrar and the local DNS server. Top-level-domain prices are cached per
 * package in the process-wide memory cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar.Godaddy;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Shared through Singleton, so its one lock object and the memory cache entries it writes are
	/// shared by every caller in the process.
	/// </summary>
	public class DomainRegistrarController : Singleton<DomainRegistrarController>, IDomainRegistrar
	{
		/// <summary>
		/// The setting must equal bool.TrueString exactly. The comparison is a case-sensitive
		/// string match, so "True" selects Test, while "true", a missing value or any other text
		/// selects Live.
		/// </summary>
		private DomainRegistrarEnv GetEnvByPackageId(int packageId)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetUserSettingsValueByPackageId(packageId,
				"SettingsEcCreditLimitPolicy", "DomainRegistrarInTestMode") ==
				   bool.TrueString ?
				DomainRegistrarEnv.Test :
				DomainRegistrarEnv.Live;
		}

		/// <summary>
		/// Wraps the action in a Func that returns null so that void calls take the same path as
		/// value-returning calls, including the SOAP error translation in GetServiceById.
		/// </summary>
		private void GetService(int packageId, Action<Providers.DomainRegistrar.DomainRegistrar> act)
		{
			GetService(packageId, o =>
			{
				act(o);
				return (object)null;
			});
		}

		/// <summary>
		/// Same wrapper as above, but for callers that already hold a service id and an environment
		/// instead of a package id.
		/// </summary>
		private void GetServiceById(int serviceId, DomainRegistrarEnv env, Action<Providers.DomainRegistrar.DomainRegistrar> act)
		{
			GetServiceById(serviceId, env, o =>
			{
				act(o);
				return (object)null;
			});
		}

		/// <summary>
		/// Resolves the package's registrar service id and environment, then hands off to
		/// GetServiceById. Reading .Value on the nullable id throws InvalidOperationException when
		/// the package has no registrar service, so callers that may lack one check ServiceExists
		/// first.
		/// </summary>
		private T GetService<T>(int packageId, Func<Providers.DomainRegistrar.DomainRegistrar, T> func)
		{
			return GetServiceById(
				Singleton<DomainRegistrarDataProvider>.Inst.GetPackageServiceId(packageId, null).Value,
				GetEnvByPackageId(packageId),
				func);
		}

		/// <summary>
		/// Copies the environment-specific variant of a setting over the plain key, but only when
		/// that variant exists and is non-empty; otherwise the plain value set by Init stays as it
		/// is.
		/// </summary>
		private void UpdateProviderSettingByEnv(Providers.DomainRegistrar.DomainRegistrar provider, DomainRegistrarEnv env, string key)
		{
			string sourceKey = DomainRegistrarConstants.GetEnvKey(env, key);
			if (provider.ProviderSettings.ContainsKey(sourceKey) && !string.IsNullOrEmpty(provider.ProviderSettings[sourceKey]))
				provider.ProviderSettings[key] = provider.ProviderSettings[sourceKey];
		}

		/// <summary>
		/// A new provider object is built and initialised on every call, so setting overrides made
		/// here never leak between calls or environments.
		/// </summary>
		private T GetServiceById<T>(int serviceId, DomainRegistrarEnv env, Func<Providers.DomainRegistrar.DomainRegistrar, T> func)
		{
			var service = new Providers.DomainRegistrar.DomainRegistrar();
			ServiceProviderProxy.Init(service, serviceId);

			//reset settings
			UpdateProviderSettingByEnv(service, env, "ApiUrl");
			// The four overrides must run after Init, which fills ProviderSettings; reversing the
			// order would let Init overwrite the environment values.
			UpdateProviderSettingByEnv(service, env, "ApiKey");
			UpdateProviderSettingByEnv(service, env, "ApiSecretPassword");
			UpdateProviderSettingByEnv(service, env, "NameServers");
			// Only SoapException is translated. Its message becomes a business error, while any
			// other exception from func propagates unchanged.
			try
			{
				return func(service);
			}
			catch (System.Web.Services.Protocols.SoapException ex)
			{
				var message = BusinessErrorCodes.GetMessage(ex);
				throw BusinessErrorCodes.Throw(new[] { message });
			}
		}

		/// <summary>
		/// Periods come straight from the registrar; nothing is stored locally.
		/// </summary>
		public int[] GetAvailablePeriods(int packageId)
		{
			return GetService(packageId, s => s.GetAvailablePeriods());
		}
		/// <summary>
		/// Tests against an explicit service id and environment instead of a package, so settings
		/// can be checked before any package uses the service.
		/// </summary>
		public void TestSettings(int serviceId, DomainRegistrarEnv env, GodaddySettings settings)
		{
			GetServiceById(serviceId, env, s =>
		   {
			   try
			   {
				   s.TestSettings(settings);
			   }
			   catch (System.Web.Services.Protocols.SoapException soapEx)
			   {
				   BusinessErrorCodes.GetMessage(soapEx);
				   throw soapEx;
			   }
		   });
		}

		/// <summary>
		/// Read-only availability query; forTransfer is passed through to the provider unchanged.
		/// </summary>
		public DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer)
		{
			return GetService(packageId, s => s.CheckDomain(domain, forTransfer));
		}


		/// <summary>
		/// GetPackageServiceId returns a nullable int. A null id compares as false against 0, so a
		/// missing service and a non-positive id both give false.
		/// </summary>
		public bool ServiceExists(int packageId)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetPackageServiceId(packageId, null) > 0;
		}

		/// <summary>
		/// Creates the registrar shopper from the package owner's profile and stores the returned
		/// id, so later calls for this package can pass it.
		/// </summary>
		public void CreateOrUpdateShopper(int packageId, string password)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			if (shopperId == null)
			{
				// The shopper is built from the package owner's profile through
				// GetServerShopperByUserId.
				shopperId = GetService(packageId, s => s.CreateShopper(GetServerShopperByUserId(PackageController.GetPackage(packageId).UserId), password));
				Singleton<DomainRegistrarDataProvider>.Inst.SetShopperId(packageId, shopperId);
			}
			else
				throw new NotImplementedException();

		}

		/// <summary>
		/// Pure lookup in the data provider; null means no registrar domain is tied to that local
		/// domain id.
		/// </summary>
		public int? GetRegistredDomainIdByCynedexDomainId(int id)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetRegistredDomainIdByCynedexDomainId(id);
		}

		/// <summary>
		/// Returns silently when the package has no shopper or no registrar service, so profile
		/// edits never fail because of the registrar.
		/// </summary>
		public void UpdateShopperInfo(int packageId)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			if (shopperId == null)
				return;
			if (!ServiceExists(packageId))
				return;
			GetService(packageId, s => s.UpdateShopper(shopperId, GetServerShopperByUserId(PackageController.GetPackage(packageId).UserId)));
		}

		/// <summary>
		/// The Lazy builds the shopper from the user profile only once, and only if at least one
		/// package qualifies. All packages then reuse that single object.
		/// </summary>
		public void UpdateShopperInfoByUserId(int userid)
		{
			var shopperInfo = new Lazy<Shopper>(() => GetServerShopperByUserId(userid));
			var packages = PackageController.GetPackages(userid).Select(o => o.PackageId);
			// Packages without a shopper id or a registrar service are skipped, not treated as
			// errors.
			foreach (int packageId in packages)
			{
				var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
				if (shopperId == null)
					continue;
				if (!ServiceExists(packageId))
					continue;
				GetService(packageId, s => s.UpdateShopper(shopperId, shopperInfo.Value));
			}
		}

		/// <summary>
		/// Maps the internal user profile to the registrar's shopper shape. Phone and fax go
		/// through Contact.ParsePhoneNumber, and Pin is always null.
		/// </summary>
		private static Shopper GetServerShopperByUserId(int userId)
		{
			var user = UserController.GetUserInternally(userId);
			return new Shopper()
			{
				UserId = user.UserId,
				FirstName = user.FirstName,
				LastName = user.LastName,
				Email = user.Email,
				Phone = Contact.ParsePhoneNumber(user.PrimaryPhone),
				Address = user.Address,
				City = user.City,
				Company = user.CompanyName,
				Country = user.Country,
				Fax = Contact.ParsePhoneNumber(user.Fax),
				Pin = null,
				State = user.State,
				Zip = user.Zip
			};
		}

		/// <summary>
		/// Returns only what the local store holds; no registrar call or refresh happens here.
		/// </summary>
		public DomainRegistrarDomain[] GetRegistredDomains(int packageId)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetDomains(packageId).ToArray();
		}

		/// <summary>
		/// Convenience entry point that fixes auto-renew to true, derives the period in years from
		/// the subscription, takes the contact from the package owner, and enables local DNS only
		/// when the package context contains a "DNS" group.
		/// </summary>
		public void RegiseterDomain(int packageId, string domain, int subscriptionId, bool privacy)
		{
			RegisterDomain(packageId, domain, true,
				GetSubscriptionInterval(subscriptionId),
				privacy,
				GetContactByPackageId(packageId),
				PackageController.GetPackageContext(packageId).Groups.ContainsKey("DNS"),
				subscriptionId);
		}

		/// <summary>
		/// Converts a subscription price interval into whole registration years, always rounding
		/// up. Examples: 18 months gives ceil(18/12) = 2; 400 days in a 365-day year gives
		/// ceil(400/365) = 2; 3 years stays 3. Any other unit keeps the default of 1.
		/// </summary>
		private static int GetSubscriptionInterval(int subscriptionId)
		{
			var price = Singleton<EcommerceController>.Inst.GetSubscriptionPrice(subscriptionId);

			var interval = 1;

			// The year length is the number of days from 1 January of this year to 1 January of
			// next year, so it is 366 in a leap year; 366 days then gives exactly 1.
			if (price.IntervalUnit == PriceIntervalUnit.Day)
				interval = (int)Math.Ceiling((decimal)price.Interval / (decimal)((new DateTime(DateTime.Now.Year + 1, 1, 1)) - (new DateTime(DateTime.Now.Year, 1, 1))).TotalDays);

			if (price.IntervalUnit == PriceIntervalUnit.Month)
				interval = (int)Math.Ceiling((decimal)price.Interval / 12);

			if (price.IntervalUnit == PriceIntervalUnit.Year)
				interval = price.Interval;
			return interval;
		}

		/// <summary>
		/// Transfer always requests auto-renew; the period is derived from the subscription the
		/// same way as for registration.
		/// </summary>
		public void TransferrDomain(int packageId, string domain, string authInfo, int subscriptionId, bool privacy)
		{
			OrderDomainTransfer(packageId, domain, GetSubscriptionInterval(subscriptionId), true, privacy, authInfo, subscriptionId);
		}

		/// <summary>
		/// Order matters: quota check, local domain creation, registrar order, local registrar
		/// record, optional local DNS, refresh, then scheduling the DNS refresh task. Any exception
		/// after the local domain exists removes that domain and is rethrown.
		/// </summary>
		public void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId)
		{
			// A quota allocation of zero or less blocks registration with business code -4302
			// before anything is created.
			if (PackageController.GetPackageQuota(packageId, "DomainRegistrar.AllowRegister").QuotaAllocatedValue <= 0)
				throw BusinessErrorCodes.Throw(-4302);

			// Lower-casing happens before the local domain is added, so the local record, the
			// registrar order and the stored name all share one casing.
			domain = domain?.ToLower();

			int cynedexDomainId = ServerController.AddDomainWithProvisioning(packageId, domain, DomainType.RegistredDomain, false, 0, 0, false, false, false,null,false);

			// AddDomainWithProvisioning reports failure as a negative code, which is passed to
			// BusinessErrorCodes as is.
			if (cynedexDomainId < 0)
				throw BusinessErrorCodes.Throw(cynedexDomainId);

			try
			{
				var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
				var registredDomain = GetService(packageId, o => o.RegisterDomain(shopperId, domain, contact, autoRenew, periodYears, privacy));

				var id = Singleton<DomainRegistrarDataProvider>.Inst.CreateDomain(packageId, contact, autoRenew, periodYears, privacy, domain, registredDomain, subscriptionId, cynedexDomainId);

				if (enableLocalDns)
				{
					// Local DNS errors are swallowed on purpose so that a domain already paid for
					// at the registrar is not rolled back over a DNS problem.
					try
					{
						SetLocalDns(cynedexDomainId, true, false);
					}
					catch { }
				}

				// RefreshDomainInfoByName logs its own errors and returns null, so a failed
				// refresh never triggers the rollback below.
				RefreshDomainInfoByName(packageId, domain);
				AddRefreshDomainDnsRecordsTask(packageId, id);
			}
			catch
			{
				// Deletes only the local domain. An order already placed at the registrar is not
				// cancelled here.
				DataProvider.DeleteDomain(SecurityContext.User.UserId, cynedexDomainId);
				throw;
			}
		}

		/// <summary>
		/// Runs as a tracked task. Errors are logged and rethrown, and the finally block completes
		/// the task even on the early return for an unknown name.
		/// </summary>
		public void DeleteDomainByName(int packageId, string name)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "DeleteDomainByName");
			try
			{
				// GetRegistredDomainByName refreshes from the registrar before reading, so the id
				// used below matches current registrar data when the refresh succeeds.
				var domain = GetRegistredDomainByName(packageId, name);
				if (domain == null)
					return;
				var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);

				// The registrar deletion is handed to the data provider as a callback, so the data
				// provider decides when it runs relative to removing the local row.
				Singleton<DomainRegistrarDataProvider>.Inst.DeleteDomain(packageId, domain.Id, () => { GetService(packageId, o => o.DeleteDomain(shopperId, domain.Name)); });
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex, string.Format("DeleteDomainByName Error: PackageId={0}, Domain={1}.", packageId, name));
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Like RegisterDomain, but it reuses an existing local domain when one is found. On
		/// failure it removes the local domain only if this call created it.
		/// </summary>
		public void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto,
			   bool privacy, string authInfo, int subscriptionId)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "OrderDomainTransfer");
			try
			{
				// Transfers have their own quota and error code, -4303.
				if (PackageController.GetPackageQuota(packageId, "DomainRegistrar.AllowTransfer").QuotaAllocatedValue <= 0)
					throw BusinessErrorCodes.Throw(-4303);

				domain = domain?.ToLower();

				var exDomainId = Singleton<DomainRegistrarDataProvider>.Inst.GetExistingDomainId(packageId, domain);

				// An existing domain id is used as is; only when none exists is a new local domain
				// provisioned, whose result may be a negative error code.
				int cynedexDomainId = exDomainId ?? ServerController.AddDomainWithProvisioning(packageId, domain, DomainType.RegistredDomain, false, 0, 0, false, false, false,null,false);

				if (cynedexDomainId < 0)
					throw BusinessErrorCodes.Throw(cynedexDomainId);

				try
				{
					var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);

					var user = UserController.GetUserInternally(PackageController.GetPackage(packageId).UserId);

					// The transfer contact is built from the package owner's profile and sent to
					// the provider as a string through Contact.ToString.
					var contact = new Contact()
					{
						FirstName = user.FirstName,
						LastName = user.LastName,
						Org = user.CompanyName,
						Email = user.Email,
						Address1 = user.Address,
						City = user.City,
						State = user.State,
						Zip = user.Zip,
						Country = user.Country,
						Phone = Contact.ParsePhoneNumber(user.PrimaryPhone),
						Fax = Contact.ParsePhoneNumber(user.Fax)
					};


					var orderId = GetService(packageId, o => o.OrderDomainTransfer(shopperId, domain, period, renewAuto, privacy, authInfo, contact.ToString()));

					// The contact argument is null here; contacts are pushed in the separate
					// UpdateDomainAllContacts step below.
					var id = Singleton<DomainRegistrarDataProvider>.Inst.CreateDomain(packageId, null, renewAuto, period, privacy, domain, orderId, subscriptionId, cynedexDomainId);
					RefreshDomainInfoByName(packageId, domain);

					// A contact update failure is only logged, because the transfer order has
					// already been placed and recorded.
					try
					{
						UpdateDomainAllContacts(packageId, id, contact);
					}
					catch (Exception ex)
					{
						TaskManager.WriteError(ex, string.Format("UpdateDomainContact Error: packageId={0}, Domain={1}.", packageId, domain));
					}
				}
				catch
				{
					if (!exDomainId.HasValue)
						DataProvider.DeleteDomain(SecurityContext.User.UserId, cynedexDomainId);
					throw;
				}
			}

			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Stores the privacy order id returned by the registrar and then refreshes. The privacy
		/// name passed is the owner's first and last name joined by a space.
		/// </summary>
		public void OrderPrivacy(int packageId, int domainid)
		{
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			UserInfoInternal user= UserController.GetUserInternally(PackageController.GetPackage(packageId).UserId);
			var orderId = GetService(packageId, o => o.OrderDomainPrivacy(shopperId, domain.Name,user.FirstName+" "+user.LastName));
			Singleton<DomainRegistrarDataProvider>.Inst.SetDomainPrivacyOrder(packageId, domainid, orderId);
			RefreshDomainInfoById(packageId, domainid);
		}

		/// <summary>
		/// Clears the stored privacy order by setting it to null once the registrar call succeeds.
		/// </summary>
		public void DeletePrivacy(int packageId, int domainid)
		{
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			GetService(packageId, o => o.DeleteDomainPrivacy(shopperId, domain.Name));
			Singleton<DomainRegistrarDataProvider>.Inst.SetDomainPrivacyOrder(packageId, domainid, null);
			RefreshDomainInfoById(packageId, domainid);
		}

		/// <summary>
		/// Only the registrar is called; no local record is updated and no refresh is made.
		/// </summary>
		public void OrderRenewal(int packageId, int domainid, int period)
		{
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			GetService(packageId, o => o.OrderDomainRenewal(shopperId, domain.Name, period));
		}

		/// <summary>
		/// The registrar is updated first. If that call throws, the local contact stays unchanged,
		/// so the two only diverge when the local write fails.
		/// </summary>
		public void UpdateDomainAllContacts(int packageId, int domainid, Contact contact)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			GetService(packageId, o => o.UpdateAllContacts(shopperId, domain.Name, contact));
			Singleton<DomainRegistrarDataProvider>.Inst.UpdateDomainContact(packageId, domainid, contact);
		}

		/// <summary>
		/// Addressed by the local domain id. The registrar receives the four contacts, and nothing
		/// is stored locally.
		/// </summary>
		public void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
		{
			var domain = ServerController.GetDomain(cynedexDomainId, true);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(domain.PackageId);
			GetService(domain.PackageId, o => o.UpdateContacts(shopperId, domain.DomainName, contactRegistrant, contactAdmin, contactTech, contactBilling));
		}

		/// <summary>
		/// Unlike RefreshDomainInfoByName, this is not wrapped in a task and lets registrar errors
		/// propagate to the caller.
		/// </summary>
		public RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
		{
			var domain = ServerController.GetDomain(cynedexDomainId, true);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(domain.PackageId);
			var registredDomain = GetService(domain.PackageId, o => o.GetRegistredDomain(shopperId, domain.DomainName));
			Singleton<DomainRegistrarDataProvider>.Inst.UpdateDomain(domain.PackageId, registredDomain);
			return registredDomain;
		}

		/// <summary>
		/// Refreshes first, but refresh errors are swallowed, so the stored row, possibly stale, is
		/// returned either way.
		/// </summary>
		public DomainRegistrarDomain GetRegistredDomain(int packageId, int id)
		{
			RefreshDomainInfoById(packageId, id);
			var o = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, id);
			return o;
		}

		public DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name)
		{
			RefreshDomainInfoByName(packageId, name);
			var o = Singleton<DomainRegistrarDataProvider>.Inst.GetDomainByName(packageId, name);
			return o;
		}

		/// <summary>
		/// The first parameter is passed to the data provider and to RefreshDomainInfoByName in the
		/// package id position.
		/// </summary>
		private void RefreshDomainInfoById(int userId, int id)
		{
			var id1 = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(userId, id);
			RefreshDomainInfoByName(userId, id1.Name);
		}

		/// <summary>
		/// Pulls the registrar's current state for one domain into the local store. Every exception
		/// is logged and turns into a null return, so callers never see registrar failures from
		/// this method.
		/// </summary>
		public RegistredDomain RefreshDomainInfoByName(int packageId, string name)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "RefreshDomainInfoByName");
			try
			{

				var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
				var registredDomain = GetService(packageId, o => o.GetRegistredDomain(shopperId, name));
				Singleton<DomainRegistrarDataProvider>.Inst.UpdateDomain(packageId, registredDomain);
				return registredDomain;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex, string.Format("RefreshDomainInfoByName Error: PackageId={0}, Domain={1}.", packageId, name));
				return null;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Switches a domain's DNS between the local server and the registrar. If moving the
		/// records fails, the DNS toggle is reverted and the error is logged and rethrown.
		/// </summary>
		public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "EnableLocalDns");
			try
			{
				// Local records are read only when leaving local DNS with copying requested, and
				// they are read before the toggle below runs.
				var localRecords =
					local || !copyNsRecords
					? null
					: GetLocalNsRecords(cynedexDomainId);

				// A non-zero result is a business error code and stops the switch before any
				// registrar change.
				int result = ServerController.EnableOrDisableDomainDns(cynedexDomainId, local);
				if (result != 0)
				{
					throw BusinessErrorCodes.Throw(result);
				}

				try
				{
					SetLocalDns_MoveRecords(cynedexDomainId, local, copyNsRecords, localRecords);
				}
				catch
				{
					// Reverts the toggle by calling it with the opposite flag; an exception from
					// this revert would replace the original one.
					ServerController.EnableOrDisableDomainDns(cynedexDomainId, !local);
					throw;
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex, string.Format("EnableLocalDns Error: cynedexDomainId={0}, enabled={1},copyNsRecords={2}", cynedexDomainId, local, copyNsRecords));
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Builds a DNS provider for the service that hosts the domain's zone and returns every
		/// record in that zone.
		/// </summary>
		private static DnsRecord[] GetLocalNsRecords(int cynedexDomainId)
		{
			var domain = ServerController.GetDomain(cynedexDomainId, true);

			var dns = ServiceProviderProxy.Setup<DNSServer>(new DNSServer(), PackageController.GetPackageItem(domain.ZoneItemId).ServiceId);

			return dns.GetZoneRecords(domain.ZoneName);
		}

		/// <summary>
		/// local true: the registrar's NS records point at the package name servers, and the
		/// registrar's other records can be copied into the local zone. local false: the registrar
		/// gets its default name servers, and the local records can be copied to the registrar.
		/// </summary>
		private void SetLocalDns_MoveRecords(int cynedexDomainId, bool local, bool copyNsRecords, DnsRecord[] localRecords)
		{
			var domain = ServerController.GetDomain(cynedexDomainId, true);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(domain.PackageId);

			if (local)
			{
				// The "NameServers" package setting is a semicolon-separated list; a missing value
				// becomes an empty array, which sends no NS records.
				var ns = PackageController.GetPackageSettings(domain.PackageId, "NameServers")["NameServers"]?.Split(new char[] { ';' }) ?? new string[] { };
				GetService(domain.PackageId,
					o => o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, ns.Select(o1 => new DnsRecord()
					{
						RecordType = DnsRecordType.NS,
						RecordName = "@",
						RecordData = o1
					})
				.ToArray()));
				if (copyNsRecords)
				{
					try
					{
						var dns = ServiceProviderProxy.Setup<DNSServer>(new DNSServer(), PackageController.GetPackageItem(domain.ZoneItemId).ServiceId);

						// NS records are excluded on both sides so that the local zone keeps its
						// own NS set.
						var records = GetService(domain.PackageId, o => o.GetDnsRecords(shopperId, domain.DomainName)).Where(o => o.RecordType != DnsRecordType.NS).ToArray();

						dns.DeleteZoneRecords(domain.ZoneName,
							dns.GetZoneRecords(domain.ZoneName).Where(o => o.RecordType != DnsRecordType.NS).ToArray());

						// CNAME records from the registrar are not added to the local zone.
						dns.AddZoneRecords(domain.ZoneName, records.Where(o => o.RecordType != DnsRecordType.CNAME).ToArray());
					}
					catch
					{
						// On a copy failure, the registrar's NS records are reset to its defaults
						// so the domain still resolves, and the error is rethrown for SetLocalDns
						// to undo the toggle.
						DnsRecord[] records = GetService(domain.PackageId, o1 => o1.GetDefaultNameServers()).Select(o1 => new DnsRecord()
						{
							RecordType = DnsRecordType.NS,
							RecordName = "@",
							RecordData = o1
						}
												).ToArray();
						GetService(domain.PackageId,
							o => o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, records));
						throw;
					}
				}
			}
			else
			{
				var defaultNs = GetService(domain.PackageId, o => o.GetDefaultNameServers());
				DnsRecord[] nsRecords = defaultNs.Select(o => new DnsRecord()
				{
					RecordType = DnsRecordType.NS,
					RecordName = "@",
					RecordData = o
				}).ToArray();
				if (copyNsRecords)
				{
					// The saved local records, minus their NS entries, are joined with the
					// registrar default NS records and replace the registrar's whole record set.
					DnsRecord[] records = localRecords.Where(o => o.RecordType != DnsRecordType.NS)
						.Union(nsRecords)
						.ToArray();

					GetService(domain.PackageId,
						o => o.UpdateAllDnsRecords(shopperId, domain.DomainName, records));
				}
				else
				{
					// Without copying, only the NS set at the registrar changes and its other
					// records stay untouched.
					GetService(domain.PackageId,
						o => o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, nsRecords));
				}
			}
		}

		/// <summary>
		/// Sets a new domain's initial registrar DNS and marks it refreshed. Each failure is
		/// retried after a 10-second pause, giving up to six attempts; the final error is logged
		/// and not rethrown.
		/// </summary>
		public void RefreshDomainDnsRecords(int packageId, int domainId)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "RefreshNewDomainDnsRecords");
			try
			{
				var repeatCount = 0;
				while (true)
				{
					try
					{
						var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);

						var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainId);

						//set default NS
						if (ServerController.GetDomain(domain.Name).ZoneItemId == 0)
						{
							DnsRecord[] records = DnsServerController.BuildDnsResourceRecords(
								ServerController.GetDnsRecordsTotal(packageId),
								"",
								domain.Name,
								""
								).Union(
								GetService(packageId, o => o.GetDefaultNameServers()).Select(o => new DnsRecord()
								{
									RecordType = DnsRecordType.NS,
									RecordName = "@",
									RecordData = o
								})).ToArray();
							GetService(packageId,
								o => o.UpdateAllDnsRecords(shopperId, domain.Name, records));
						}
						else
						{
							// With a local zone, only the registrar's NS records change, to the
							// package name servers.
							var ns = PackageController.GetPackageSettings(packageId, "NameServers")["NameServers"]?.Split(new char[] { ';' }) ?? new string[] { };
							GetService(packageId, o => o.UpdateDnsRecordsByType(shopperId, domain.Name, DnsRecordType.NS, ns.Select(o1 => new DnsRecord()
							{
								RecordType = DnsRecordType.NS,
								RecordName = "@",
								RecordData = o1
							}).ToArray()));
						}

						// The DnsRefreshed flag is set only after a successful update;
						// GetDnsRecords relies on it to skip this work later.
						Singleton<DomainRegistrarDataProvider>.Inst.UpdateDomainDnsRefreshed(packageId, domainId, true);
						break;
					}
					catch (Exception)
					{
						repeatCount++;
						// repeatCount reaches 6 on the sixth failure, so the rethrow happens after
						// six tries and five sleeps, about 50 seconds of waiting.
						if (repeatCount > 5)
							throw;
						System.Threading.Thread.Sleep(10000);
					}
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex, string.Format("RefreshNewDomainDnsRecords Error: PackageId={0}, DomainId={1}.", packageId, domainId));
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}


		/// <summary>
		/// Schedules a one-time background run of the DNS refresh task about five minutes from now,
		/// passing the package and domain ids as Int32 parameters. Scheduling errors are logged and
		/// swallowed so registration still completes.
		/// </summary>
		public void AddRefreshDomainDnsRecordsTask(int packageId, int domainId)
		{
			try
			{
				SecurityContext.ExecuteBehalf(1, () =>
				{

					var scheduleItem = new ScheduleInfo
					{
						PackageId = 1,
						TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH",
						ScheduleName = "Domain Registrar Dns Refresh Task",
						ScheduleType = ScheduleType.Once, //Run once
						FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
						ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
						Interval = 60 * 60 * 24,
						StartTime = DateTime.Now.AddMinutes(5),
						NextRun = DateTime.Now.AddMinutes(5),
						MaxExecutionTime = 60 * 60,
						Priority = SchedulePriority.BelowNormal,
						Enabled = true,
						WeekMonthDay = 1,
						HistoriesNumber = 0,
						Parameters = new ScheduleTaskParameterInfo[] {
							new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH", DataType = ScheduleTaskParameterType.Int32, ParameterId = "PACKAGE_ID", ParameterValue = packageId.ToString()},
					         new ScheduleTaskParameterInfo { TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH", DataType = ScheduleTaskParameterType.Int32, ParameterId = "DOMAIN_ID", ParameterValue = domainId.ToString()}
						}

					};

					SchedulerController.AddSchedule(scheduleItem);
				});
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
		}

		/// <summary>
		/// True when a shopper id is stored for the package; the registrar is not asked.
		/// </summary>
		public bool ShopperExists(int packageId)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId) != null;
		}

		/// <summary>
		/// Read-only pass-through to the registrar.
		/// </summary>
		public TopLevelDomain[] GetAvailableTopLevelDomains(int packageId)
		{
			return GetService(packageId, o => o.GetAvailableTopLevelDomains());
		}

		/// <summary>
		/// Agreements depend on the privacy and transfer flags, which are passed through unchanged.
		/// </summary>
		public DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer)
		{
			return GetService(packageId, o => o.GetAgreements(domain, privacy, forTransfer));
		}

		/// <summary>
		/// Only renewAuto is passed by name; the stored record is then refreshed from the
		/// registrar.
		/// </summary>
		public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			GetService(packageId, o => o.UpdateDomain(shopperId, domain.Name, renewAuto: renewAuto));
			RefreshDomainInfoByName(packageId, domain.Name);
		}

		/// <summary>
		/// locked is passed as the third positional argument of UpdateDomain; the registrar's reply
		/// then refreshes the stored record.
		/// </summary>
		public void UpdateDomainLocked(int packageId, int domainid, bool locked)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			GetService(packageId, o => o.UpdateDomain(shopperId, domain.Name, locked));
			RefreshDomainInfoByName(packageId, domain.Name);
		}

		/// <summary>
		/// Same record movement as SetLocalDns_MoveRecords, but driven by the package's registrar
		/// domain id and without toggling local DNS. Errors are logged and rethrown.
		/// </summary>
		public void SetDomainDnsIsLocal(int packageId, int domainId, bool dnsIsLocal)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "RefreshDomainInfoByName");
			try
			{
				var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainId);

				var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);

				string[] ns;
				if (dnsIsLocal)
				{
					// Local mode uses the package "NameServers" setting split on ';'; registrar
					// mode uses the registrar's default name servers.
					ns = PackageController.GetPackageSettings(packageId, "NameServers")["NameServers"]?.Split(new char[] { ';' }) ?? new string[] { };
				}
				else
				{
					ns = GetService(packageId, o => o.GetDefaultNameServers());
				}

				// This requires the domain to have a local zone, because the zone's service id is
				// read from its package item.
				DomainInfo localDomain = ServerController.GetDomain(domain.Name);
				var localDomainService = PackageController.GetPackageItem(localDomain.ZoneItemId).ServiceId;


				DNSServer localDns = new DNSServer().ForService(localDomainService);
				if (!dnsIsLocal)
				{
					// Going to the registrar: local non-NS records plus the chosen NS records
					// replace the registrar's whole record set.
					var records = localDns.GetZoneRecords(localDomain.ZoneName).Where(o => o.RecordType != DnsRecordType.NS)
										.Union(ns.Select(o1 => new DnsRecord()
										{
											RecordType = DnsRecordType.NS,
											RecordName = "@",
											RecordData = o1
										})).ToArray();
					GetService(packageId,
									o => o.UpdateAllDnsRecords(shopperId, domain.Name, records));
				}
				else
				{
					// Going local: the registrar's NS records are set first, and then its non-NS
					// records, excluding CNAME, replace the non-NS records of the local zone.
					GetService(packageId,
								   o => o.UpdateDnsRecordsByType(shopperId, domain.Name, DnsRecordType.NS, ns.Select(o1 => new DnsRecord()
								   {
									   RecordType = DnsRecordType.NS,
									   RecordName = "@",
									   RecordData = o1
								   }).ToArray()));

					var records = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name)).Where(o => o.RecordType != DnsRecordType.NS).ToArray();

					localDns.DeleteZoneRecords(localDomain.ZoneName,
						localDns.GetZoneRecords(localDomain.ZoneName).Where(o => o.RecordType != DnsRecordType.NS).ToArray());

					localDns.AddZoneRecords(localDomain.ZoneName, records.Where(o => o.RecordType != DnsRecordType.CNAME).ToArray());
				}

			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex, string.Format("SetDomainDnsIsLocal Error: packageId={0}, Domain={1}, IsLocal: {2}.", packageId, domainId, dnsIsLocal));
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Returns null for an unknown domain id. A domain not yet marked DnsRefreshed is refreshed
		/// synchronously first, which can block for the retry pauses.
		/// </summary>
		public Providers.DNS.DnsRecord[] GetDnsRecords(int packageId, int domainid, DnsRecordType? type, string name, int? offset, int? limit)
		{
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);
			if (domain == null)
				return null;

			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			if (!domain.DnsRefreshed)
			{
				RefreshDomainDnsRecords(packageId, domainid);
			}
			return GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name, type, name, offset, limit));
		}


		/// <summary>
		/// Reads the full record list, adds the new record, and sends only the set that shares its
		/// type and name, so other record sets are not resent.
		/// </summary>
		public void CreateRegistrarDnsRecord(int packageId, int domainid, Providers.DNS.DnsRecord record)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);

			var items = GetService(packageId,
				o => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Add(record);

			UpdateRecords(packageId, shopperId, domain.Name, record.RecordType, record.RecordName, items);
		}

		/// <summary>
		/// The id is "&lt;type&gt;_&lt;name&gt;": for "A_www" the old set is type A, name "www".
		/// Enum.Parse throws for an unknown type, and First throws when no record has this id.
		/// </summary>
		public void UpdateRegistrarDnsRecord(int packageId, int domainid, string id, Providers.DNS.DnsRecord record)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);

			var items = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Remove(items.First(o => o.RecordIdentifier == id));
			items.Add(record);

			DnsRecordType type = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), id.Split(new char[] { '_' })[0]);
			var name = id.Split(new char[] { '_' })[1];

			// The old type and name set is rewritten without the removed record. When the new
			// record moves to another type or name, that set is written too.
			UpdateRecords(packageId, shopperId, domain.Name, type, name, items);
			if (type != record.RecordType || name != record.RecordName)
			{
				UpdateRecords(packageId, shopperId, domain.Name, record.RecordType, record.RecordName, items);
			}
		}

		/// <summary>
		/// Replaces the registrar's NS records with the given host names, each as an "@" record.
		/// </summary>
		public void UpdateNameServers(int cynedexDomainId, string[] nameServers)
		{
			var domain = ServerController.GetDomain(cynedexDomainId, true);
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(domain.PackageId);
			GetService(domain.PackageId, service =>
			{
				service.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, nameServers.Select(o1 => new DnsRecord()
				{
					RecordType = DnsRecordType.NS,
					RecordName = "@",
					RecordData = o1
				})
				.ToArray());
			});
		}

		/// <summary>
		/// Sends only the records whose type and name both match, replacing that single set at the
		/// registrar.
		/// </summary>
		private void UpdateRecords(int packageId, string shopperId, string domainName, DnsRecordType type, string name, List<DnsRecord> items)
		{
			GetService(packageId,
			  o => o.UpdateDnsRecords(shopperId, domainName, type, name, items.Where(o1 => o1.RecordType == type && o1.RecordName == name).ToArray()));
		}


		/// <summary>
		/// Removes the record by its identifier from the full list and replaces every registrar
		/// record with what remains.
		/// </summary>
		public void DeleteRegistrarDnsRecord(int packageId, int domainid, string id)
		{
			var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);
			var domain = Singleton<DomainRegistrarDataProvider>.Inst.GetDomain(packageId, domainid);

			var items = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Remove(items.First(o => o.RecordIdentifier == id));

			DnsRecordType type = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), id.Split(new char[] { '_' })[0]);
			var name = id.Split(new char[] { '_' })[1];

			GetService(packageId, o => o.UpdateAllDnsRecords(shopperId, domain.Name, items.ToArray()));
		}

		/// <summary>
		/// The contact is built from the package owner's profile, the same way as for registration.
		/// </summary>
		public void ValidateContactByPackageId(int packageId, string domain)
		{
			GetService(packageId, s => s.ValidateContact(GetContactByPackageId(packageId), domain));

		}

		/// <summary>
		/// Maps the owner's profile to a registrar contact, leaving Address2, JobTitle and
		/// MiddleName null.
		/// </summary>
		private Contact GetContactByPackageId(int packageId)
		{
			var user = UserController.GetUserInternally(PackageController.GetPackage(packageId).UserId);

			var result = new TalleRex.Providers.DomainRegistrar.Contact
			{
				Address1 = user.Address,
				Address2 = null,
				City = user.City,
				Country = user.Country,
				Email = user.Email,
				Fax = Contact.ParsePhoneNumber(user.Fax),
				FirstName = user.FirstName,
				LastName = user.LastName,
				JobTitle = null,
				MiddleName = null,
				Org = user.CompanyName,
				Phone = Contact.ParsePhoneNumber(user.PrimaryPhone),
				State = user.State,
				Zip = user.Zip
			};

			return result;
		}

		/// <summary>
		/// Checks QuotaExhausted, not the allocated value used in RegisterDomain and
		/// OrderDomainTransfer. Only new registrations are validated at the registrar, with fixed
		/// arguments.
		/// </summary>
		public void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode)
		{
			if (PackageController.GetPackageQuota(packageId, forTranfer ? "DomainRegistrar.AllowTransfer" : "DomainRegistrar.AllowRegister").QuotaExhausted)
				throw BusinessErrorCodes.Throw(forTranfer ? -4303 : -4302);

			if (!forTranfer)
				GetService(packageId, s => s.ValidatePurchase(domain, GetContactByPackageId(packageId), true, 1, false));
		}


		public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
		{
			Singleton<DomainRegistrarDataProvider>.Inst.SetPolicyTopLevelDomains(domains);
		}

		public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetPolicyTopLevelDomains();
		}

		public bool AnyEcProduct(int packageId)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.AnyEcProduct(packageId);
		}

		/// <summary>
		/// Keeps a policy TLD when any quota value contains all of its flag bits. Example: quota 6
		/// (binary 110) keeps flag 2 because 6 &amp; 2 = 2, and drops flag 1 because 6 &amp; 1 = 0.
		/// </summary>
		public List<PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId)
		{
			var quotaValues = Singleton<DomainRegistrarDataProvider>.Inst.GetEcProductTopLevelDomainsQuotaValues(packageId, planId);

			return GetPolicyTopLevelDomains().Where(o => quotaValues.Any(q => ((q & o.Flag) == o.Flag))).ToList();
		}

		public int GetEcProductId(int packageId, long topLevelDomainFlag)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetEcProductId(packageId, topLevelDomainFlag);
		}

		public List<TopLevelDomainProductInfo> GetAllEcProducts()
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetAllEcProducts();
		}


		/// <summary>
		/// Turns off auto-renew at the registrar for every domain tied to the subscription; this
		/// code removes no domain record. The first failure stops the loop and is rethrown.
		/// </summary>
		public void DeleteBySubscriptionId(int id)
		{
			TaskManager.StartTask("DOMAIN_REGISTRAR", "DeleteBySubscriptionId");
			try
			{
				foreach (var domain in Singleton<DomainRegistrarDataProvider>.Inst.GetRegistredDomainBySubscriptionId(id))
				{
					var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(domain.PackageId);
					GetService(domain.PackageId, o => o.UpdateDomain(shopperId, domain.Name, renewAuto: false));
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex, string.Format("DeleteBySubscriptionId Error: Id={0}.", id));
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// One package's cached pricing context: shopper id, owner location and a map from TLD name
		/// to its one-year price, which is null when no one-year price exists.
		/// </summary>
		public class TopLevelDomainPriceCache
		{
			public string Country { get; set; }
			public string City { get; set; }
			public string ShopperId { get; set; }
			public Dictionary<string, decimal?> Tlds { get; set; }

		}

		/// <summary>
		/// One lock for all packages, so cache misses for different packages are built one after
		/// another.
		/// </summary>
		private readonly object _getTopLevelDomainsPriceLockObject = new object();

		/// <summary>
		/// Matches on the text after the last dot: a name ending in ".net" looks up the key "net".
		/// An unknown TLD gives a null Price, and a name without a dot uses the whole name as the
		/// key.
		/// </summary>
		public DomainPrice GetDomainPrice(int packageId, string domain, TopLevelDomainPriceCache cache = null)
		{
			if (cache == null)
				cache = GetTopLevelDomainsPriceCached(packageId);
			return new DomainPrice()
			{
				Domain = domain,
				Price = cache.Tlds
					.Where(o => o.Key == domain.Split(new char[] { '.' }).Last())
					.Select(o => o.Value).FirstOrDefault()
			};
		}

		/// <summary>
		/// Suggestions are limited to the cached TLDs. Each suggestion is priced through
		/// GetDomainPrice without passing the cache, so every call reads the memory cache again.
		/// </summary>
		public DomainPrice[] Suggest(int packageId, string query, int? count)
		{
			var cache = GetTopLevelDomainsPriceCached(packageId);

			return GetService(packageId, o => o.Suggest(cache.ShopperId, query, cache.Country, cache.City, cache.Tlds.Keys.ToArray(), count).Select(o1 => GetDomainPrice(packageId, o1)).ToArray());
		}

		/// <summary>
		/// Double-checked locking: a lock-free read, then a second read under the lock, so only one
		/// thread builds a missing entry while others wait and reuse it.
		/// </summary>
		private TopLevelDomainPriceCache GetTopLevelDomainsPriceCached(int packageId)
		{
			ObjectCache memoryCache = MemoryCache.Default;

			var cacheKey = string.Format("DomainRegistrar_Suggest_{0}", packageId);

			var result = memoryCache.Get(cacheKey) as TopLevelDomainPriceCache;

			if (result == null)
			{
				lock (_getTopLevelDomainsPriceLockObject)
				{
					result = memoryCache.Get(cacheKey) as TopLevelDomainPriceCache;

					if (result == null)
					{
						var shopperId = Singleton<DomainRegistrarDataProvider>.Inst.GetShopperId(packageId);

						var availableTlds = GetEcProductTopLevelDomains(packageId, null);

						var user = UserController.GetUser(PackageController.GetPackage(packageId).UserId);

						result = new TopLevelDomainPriceCache()
						{
							ShopperId = shopperId,
							Country = user.Country,
							City = user.City,
							Tlds = availableTlds.ToDictionary(o => o.Name, o1 => Singleton<EcommerceController>.Inst.GetProductPrices(o1.ProductId ?? (GetEcProductId(packageId, o1.Flag)), false).FirstOrDefault(price =>
							 (price.IntervalUnit == PriceIntervalUnit.Year && price.Interval == 1) ||
							 (price.IntervalUnit == PriceIntervalUnit.Month && price.Interval == 12) ||
							 (price.IntervalUnit == PriceIntervalUnit.Day && price.Interval == 365) ||
							 (price.IntervalUnit == PriceIntervalUnit.Day && price.Interval == 366))?.Price)
						};

						// The sliding expiration of 60 seconds drops the entry after a minute
						// without reads; AddOrGetExisting leaves any entry already in the cache in
						// place.
						memoryCache.AddOrGetExisting(cacheKey, result, new CacheItemPolicy()
						{
							SlidingExpiration = TimeSpan.FromSeconds(60)
						});
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Pure pass-through to the data provider.
		/// </summary>
		public int GetQuotaIdByName( string quotaName)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.GetQuotaIdByName( quotaName);
		}

		/// <summary>
		/// Checks the data provider only; the registrar is not asked.
		/// </summary>
		public bool DomainExists( string domain)
		{
			return Singleton<DomainRegistrarDataProvider>.Inst.DomainExists( domain);
		}
	}
}
