/*
 * Manages registrar-side domains for hosting packages. Each public operation finds the package's
 * registrar service and its test or live environment, builds a fresh registrar proxy, calls it,
 * and mirrors the result in the domain-registrar data store and the server's domain records.
 * Registration and transfer first create a local domain entry, then place the registrar order, and
 * remove that entry again if ordering fails. Switching DNS moves name-server and zone records
 * between the registrar and a local DNS server in either direction. Top-level-domain prices used
 * for suggestions are kept per package in MemoryCache, with a lock around the rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.DomainRegistrar;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEsToServerProxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Extensions;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Collaborators are held as Lazy, so each is resolved only on its first .Value access, and a
	/// method that never touches a controller never creates it.
	/// </summary>
	public class DomainRegistrarController : Singleton<DomainRegistrarController>, IDomainRegistrarController
	{
		/// <summary>
		/// Pricing inputs for one package, shared by Suggest and GetDomainPrice: the shopper id,
		/// the package owner's country and city, and a price for each top-level domain name.
		/// </summary>
		public class TopLevelDomainPriceCache
		{
			public string Country { get; set; }

			public string City { get; set; }

			public string ShopperId { get; set; }

			/// <summary>
			/// Keys are policy TLD names, matched against the text after a domain's last dot. A
			/// value is null when the product has no one-year price.
			/// </summary>
			public Dictionary<string, decimal?> Tlds { get; set; }
		}

		private readonly Lazy<SecurityContext> _securityContext;

		private readonly Lazy<IPackageController> _packageController;

		private readonly Lazy<IUserController> _userController;

		private readonly Lazy<IServerController> _serverController;

		private readonly Lazy<IDnsServerController> _dnsServerController;

		private readonly Lazy<ISchedulerController> _schedulerController;

		private readonly Lazy<ITaskManager> _taskManager;

		/// <summary>
		/// One lock object per controller instance. It serialises cache rebuilds for every package,
		/// not one package at a time.
		/// </summary>
		private readonly object _getTopLevelDomainsPriceLockObject = new object();

		private readonly Lazy<IDataProvider> _dataProvider;

		private readonly Lazy<IEcommerceController> _ecommerceController;

		private readonly ApiEnviromentHelper _apiEnviromentHelper;

		public DomainRegistrarController(Lazy<SecurityContext> securityContext, Lazy<IPackageController> packageController, Lazy<IUserController> userController, Lazy<IServerController> serverController, Lazy<IDnsServerController> dnsServerController, Lazy<ISchedulerController> schedulerController, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider, ApiEnviromentHelper apiEnviromentHelper, Lazy<IEcommerceController> ecommerceController)
			: base()
		{
			_ecommerceController = ecommerceController;
			_apiEnviromentHelper = apiEnviromentHelper;
			_taskManager = taskManager;
			_securityContext = securityContext;
			_packageController = packageController;
			_userController = userController;
			_serverController = serverController;
			_dnsServerController = dnsServerController;
			_schedulerController = schedulerController;
			_dataProvider = dataProvider;
		}

		/// <summary>
		/// Test mode is chosen only when the stored setting equals Boolean.TrueString ("True")
		/// exactly, by case-sensitive comparison. "true", an empty value or a missing value all
		/// select Live.
		/// </summary>
		private DomainRegistrarEnv GetEnvByPackageId(int packageId)
		{
			return ((DomainRegistrarDataProvider.Inst.GetUserSettingsValueByPackageId(packageId, "SettingsEcCreditLimitPolicy", "DomainRegistrarInTestMode") == Boolean.TrueString) ? DomainRegistrarEnv.Test : DomainRegistrarEnv.Live);
		}

		/// <summary>
		/// Wraps an Action as a Func returning null, so both forms go through the same
		/// proxy-building path in GetServiceById.
		/// </summary>
		private void GetService(int packageId, Action<Proxy.DomainRegistrar> act)
		{
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				act(o);
				return (object)null;
			});
		}

		private void GetServiceById(int serviceId, DomainRegistrarEnv env, Action<Proxy.DomainRegistrar> act)
		{
			GetServiceById(serviceId, env, delegate (Proxy.DomainRegistrar o)
			{
				act(o);
				return (object)null;
			});
		}

		/// <summary>
		/// GetPackageServiceId(...).Value throws when the package has no registrar service. Callers
		/// that must tolerate that, such as UpdateShopperInfo, call ServiceExists first.
		/// </summary>
		private T GetService<T>(int packageId, Func<Proxy.DomainRegistrar, T> func)
		{
			return GetServiceById(DomainRegistrarDataProvider.Inst.GetPackageServiceId(packageId).Value, GetEnvByPackageId(packageId), func);
		}

		/// <summary>
		/// Replaces the generic setting with the environment-specific one only when the environment
		/// key exists and holds a non-empty value. Otherwise the generic value stays. Example: for
		/// Test and "ApiUrl", a non-empty value under GetEnvKey(Test, "ApiUrl") overwrites
		/// ProviderSettings["ApiUrl"].
		/// </summary>
		private void UpdateProviderSettingByEnv(Proxy.DomainRegistrar provider, DomainRegistrarEnv env, string key)
		{
			string envKey = DomainRegistrarConstants.GetEnvKey(env, key);
			if (provider.Config.ProviderSettings.ContainsKey(envKey) && !string.IsNullOrEmpty(provider.Config.ProviderSettings[envKey]))
			{
				provider.Config.ProviderSettings[key] = provider.Config.ProviderSettings[envKey];
			}
		}

		/// <summary>
		/// Builds a new proxy on every call. Init loads the service's configuration, and the four
		/// overrides must run before func so the call uses the chosen environment's URL,
		/// credentials and name servers.
		/// </summary>
		private T GetServiceById<T>(int serviceId, DomainRegistrarEnv env, Func<Proxy.DomainRegistrar, T> func)
		{
			Proxy.DomainRegistrar storagespace = new Proxy.DomainRegistrar();
			ServiceProviderProxy.Init(_apiEnviromentHelper, _serverController.Value, storagespace, serviceId);
			UpdateProviderSettingByEnv(storagespace, env, "ApiUrl");
			UpdateProviderSettingByEnv(storagespace, env, "ApiKey");
			UpdateProviderSettingByEnv(storagespace, env, "ApiSecretPassword");
			UpdateProviderSettingByEnv(storagespace, env, "NameServers");
			return func(storagespace);
		}

		public int[] GetAvailablePeriods(int packageId)
		{
			return GetService(packageId, (Proxy.DomainRegistrar s) => s.GetAvailablePeriods());
		}

		public void TestSettings(int serviceId, DomainRegistrarEnv env, Godaddy.GodaddySettings settings)
		{
			GetServiceById(serviceId, env, delegate (Proxy.DomainRegistrar s)
			{
				s.TestSettings(settings);
			});
		}

		public DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer)
		{
			return GetService(packageId, (Proxy.DomainRegistrar s) => s.CheckDomain(domain, forTransfer));
		}

		public bool ServiceExists(int packageId)
		{
			int? serviceId = DomainRegistrarDataProvider.Inst.GetPackageServiceId(packageId);
			// A null id and any id of zero or below both count as no service.
			return serviceId.GetValueOrDefault() > 0 && serviceId.HasValue;
		}

		/// <summary>
		/// Creates the registrar shopper once per package. When an id is already stored, nothing is
		/// sent, the password is ignored, and existing shopper details are not refreshed.
		/// </summary>
		public void CreateOrUpdateShopper(int packageId, string password)
		{
			string text = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			if (text == null)
			{
				// The shopper is built from the package owner's profile, and the returned id is
				// stored so later calls can reuse it.
				text = GetService(packageId, (Proxy.DomainRegistrar s) => s.CreateShopper(GetServerShopperByUserId(_packageController.Value.GetPackage(packageId).UserId), password));
				DomainRegistrarDataProvider.Inst.SetShopperId(packageId, text);
			}
		}

		public int? GetRegistredDomainIdByCynedexDomainId(int id)
		{
			return DomainRegistrarDataProvider.Inst.GetRegistredDomainIdByCynedexDomainId(id);
		}

		/// <summary>
		/// Packages without a stored shopper or a registrar service are skipped silently, which
		/// avoids the throwing .Value inside GetService.
		/// </summary>
		public void UpdateShopperInfo(int packageId)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			if (shopperId == null || !ServiceExists(packageId))
			{
				return;
			}
			GetService(packageId, delegate (Proxy.DomainRegistrar s)
			{
				s.UpdateShopper(shopperId, GetServerShopperByUserId(_packageController.Value.GetPackage(packageId).UserId));
			});
		}

		public void UpdateShopperInfoByUserId(int userid)
		{
			// Lazy, so the user profile is read at most once, and only if at least one package
			// qualifies for an update.
			Lazy<Shopper> shopperInfo = new Lazy<Shopper>(() => GetServerShopperByUserId(userid));
			// The package ids are materialised before the loop, so each remote update runs over a
			// fixed list.
			foreach (int sid in (from o in _packageController.Value.GetPackages(userid)
								 select o.PackageId).ToList())
			{
				string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(sid);
				if (shopperId == null || !ServiceExists(sid))
				{
					continue;
				}
				GetService(sid, delegate (Proxy.DomainRegistrar s)
				{
					s.UpdateShopper(shopperId, shopperInfo.Value);
				});
			}
		}

		/// <summary>
		/// Maps the internal user profile to a registrar shopper. Phone and fax go through
		/// Contact.ParsePhoneNumber, and Pin is always null.
		/// </summary>
		private Shopper GetServerShopperByUserId(int userId)
		{
			UserInfoInternal user = _userController.Value.GetUserInternally(userId);
			return new Shopper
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

		public DomainRegistrarDomain[] GetRegistredDomains(int packageId)
		{
			return DomainRegistrarDataProvider.Inst.GetDomains(packageId).ToArray();
		}

		/// <summary>
		/// Registration entry point: auto-renew is always on, the number of years comes from the
		/// subscription price, the contact is the package owner's profile, and local DNS is enabled
		/// when the package context has a "DNS" group.
		/// </summary>
		public void RegiseterDomain(int packageId, string domain, int subscriptionId, bool privacy)
		{
			RegisterDomain(packageId, domain, true, GetSubscriptionInterval(subscriptionId), privacy, GetContactByPackageId(packageId), _packageController.Value.GetPackageContext(packageId).Groups.ContainsKey("DNS"), subscriptionId);
		}

		/// <summary>
		/// Converts a subscription billing interval into whole registration years, rounding up,
		/// with 1 as the default for any other unit. Examples: 18 months gives ceil(18/12) = 2; 400
		/// days in a 365-day year gives ceil(1.096) = 2; 3 years gives 3. For days, the divisor is
		/// the length of the current calendar year, 365 or 366.
		/// </summary>
		private int GetSubscriptionInterval(int subscriptionId)
		{
			ProductPrice subscriptionPrice = _ecommerceController.Value.GetSubscriptionPrice(subscriptionId);
			int num = 1;
			if (subscriptionPrice.IntervalUnit == PriceIntervalUnit.Day)
			{
				num = (int)Math.Ceiling((decimal)subscriptionPrice.Interval / (decimal)(new DateTime(DateTime.Now.Year + 1, 1, 1) - new DateTime(DateTime.Now.Year, 1, 1)).TotalDays);
			}
			if (subscriptionPrice.IntervalUnit == PriceIntervalUnit.Month)
			{
				num = (int)Math.Ceiling((decimal)subscriptionPrice.Interval / 12m);
			}
			if (subscriptionPrice.IntervalUnit == PriceIntervalUnit.Year)
			{
				num = subscriptionPrice.Interval;
			}
			return num;
		}

		/// <summary>
		/// Transfer entry point: the period comes from the subscription and auto-renew is always
		/// on.
		/// </summary>
		public void TransferrDomain(int packageId, string domain, string authInfo, int subscriptionId, bool privacy)
		{
			OrderDomainTransfer(packageId, domain, GetSubscriptionInterval(subscriptionId), true, privacy, authInfo, subscriptionId);
		}

		public void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId)
		{
			// Rejects with -4302 when the allocated register quota is zero or below, before
			// anything is created.
			if (_packageController.Value.GetPackageQuota(packageId, "DomainRegistrar.AllowRegister").QuotaAllocatedValue <= 0)
			{
				throw BusinessErrorCodes.Throw(-4302);
			}
			// The same lower-cased name is stored locally, sent to the registrar and used for the
			// later refresh by name.
			domain = domain?.ToLower();
			// A negative result is a business error code. Otherwise it is the new local domain id,
			// which is later passed to CreateDomain and SetLocalDns.
			int addDomainResult = _serverController.Value.AddDomainWithProvisioning(packageId, domain, DomainType.DomainRegistration, false, 0, 0, false, false, false, null, false);
			if (addDomainResult < 0)
			{
				throw BusinessErrorCodes.Throw(addDomainResult);
			}
			// Any exception in this block, whether from the shopper lookup, the registrar order or
			// CreateDomain, deletes the local domain created above and rethrows.
			try
			{
				string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
				string orderId = GetService(packageId, (Proxy.DomainRegistrar o) => o.RegisterDomain(shopperId, domain, contact, autoRenew, periodYears, privacy));
				int createdDomainId = DomainRegistrarDataProvider.Inst.CreateDomain(packageId, contact, autoRenew, periodYears, privacy, domain, orderId, subscriptionId, addDomainResult);
				if (enableLocalDns)
				{
					// Local DNS failures are swallowed, so registration still completes with the
					// registrar's DNS in place.
					try
					{
						SetLocalDns(addDomainResult, local: true, copyNsRecords: false);
					}
					catch
					{
					}
				}
				// RefreshDomainInfoByName logs its own errors and returns null, and
				// AddRefreshDomainDnsRecordsTask also catches its errors, so neither call can
				// trigger the rollback below.
				RefreshDomainInfoByName(packageId, domain);
				AddRefreshDomainDnsRecordsTask(packageId, createdDomainId);
			}
			catch
			{
				// The domain is deleted under the current security context user's id.
				_dataProvider.Value.DeleteDomain(_securityContext.Value.User.UserId, addDomainResult);
				throw;
			}
		}

		public void DeleteDomainByName(int packageId, string name)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "DeleteDomainByName");
			try
			{
				// This lookup first refreshes the domain from the registrar. A domain with no
				// local record returns quietly, and the finally block still completes the task.
				DomainRegistrarDomain registredDomainByName = GetRegistredDomainByName(packageId, name);
				if (registredDomainByName == null)
				{
					return;
				}
				string shopperid = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
				// The registrar deletion is passed to the data provider as a delegate rather than
				// called directly here.
				DomainRegistrarDataProvider.Inst.DeleteDomain(packageId, registredDomainByName.Id, delegate
				{
					GetService(packageId, delegate (Proxy.DomainRegistrar o)
					{
						o.DeleteDomain(shopperid, registredDomainByName.Name);
					});
				});
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, $"DeleteDomainByName Error: PackageId={packageId}, Domain={name}.");
				throw;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		public void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "OrderDomainTransfer");
			try
			{
				// Rejects with -4303 when the allocated transfer quota is zero or below. The
				// finally block still completes the task.
				if (_packageController.Value.GetPackageQuota(packageId, "DomainRegistrar.AllowTransfer").QuotaAllocatedValue <= 0)
				{
					throw BusinessErrorCodes.Throw(-4303);
				}
				domain = domain?.ToLower();
				int? existingDomainId = DomainRegistrarDataProvider.Inst.GetExistingDomainId(packageId, domain);
				// An existing local entry for the name is reused. Only when none exists is a new
				// domain provisioned.
				int addDomainResult = existingDomainId ?? _serverController.Value.AddDomainWithProvisioning(packageId, domain, DomainType.DomainRegistration, false, 0, 0, false, false, false, null, false);
				if (addDomainResult < 0)
				{
					throw BusinessErrorCodes.Throw(addDomainResult);
				}
				try
				{
					string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
					UserInfoInternal user = _userController.Value.GetUserInternally(_packageController.Value.GetPackage(packageId).UserId);
					// The contact is built from the owner's profile. It is sent to the registrar
					// as text via ToString and then applied as every domain contact below.
					Contact contact = new Contact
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
					string orderId = GetService(packageId, (Proxy.DomainRegistrar o) => o.OrderDomainTransfer(shopperId, domain, period, renewAuto, privacy, authInfo, contact.ToString()));
					// The local record is created with a null contact. UpdateDomainAllContacts
					// below then sets the contact at the registrar and stores it locally.
					int regDomainId = DomainRegistrarDataProvider.Inst.CreateDomain(packageId, null, renewAuto, period, privacy, domain, orderId, subscriptionId, addDomainResult);
					RefreshDomainInfoByName(packageId, domain);
					// A contact-update failure is only logged, so the transfer order stays in
					// place.
					try
					{
						UpdateDomainAllContacts(packageId, regDomainId, contact);
					}
					catch (Exception ex2)
					{
						_taskManager.Value.WriteError(ex2, $"UpdateDomainContact Error: packageId={packageId}, Domain={domain}.");
					}
				}
				catch
				{
					// Only a domain created by this call is removed on failure. A pre-existing
					// entry is kept.
					if (!existingDomainId.HasValue)
					{
						_dataProvider.Value.DeleteDomain(_securityContext.Value.User.UserId, addDomainResult);
					}
					throw;
				}
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// Orders privacy under the owner's full name, stores the resulting order id, and refreshes
		/// the local copy. DeletePrivacy sets the order id back to null.
		/// </summary>
		public void OrderPrivacy(int packageId, int domainid)
		{
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			UserInfoInternal userInfoInternal = _userController.Value.GetUserInternally(_packageController.Value.GetPackage(packageId).UserId);
			string orderId = GetService(packageId, (Proxy.DomainRegistrar o) => o.OrderDomainPrivacy(shopperId, domain.Name, userInfoInternal.FirstName + " " + userInfoInternal.LastName));
			DomainRegistrarDataProvider.Inst.SetDomainPrivacyOrder(packageId, domainid, orderId);
			RefreshDomainInfoById(packageId, domainid);
		}

		public void DeletePrivacy(int packageId, int domainid)
		{
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				o.DeleteDomainPrivacy(shopperId, domain.Name);
			});
			DomainRegistrarDataProvider.Inst.SetDomainPrivacyOrder(packageId, domainid, null);
			RefreshDomainInfoById(packageId, domainid);
		}

		/// <summary>
		/// The renewal order result is discarded, and no local record or refresh follows.
		/// </summary>
		public void OrderRenewal(int packageId, int domainid, int period)
		{
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			GetService(packageId, (Proxy.DomainRegistrar o) => o.OrderDomainRenewal(shopperId, domain.Name, period));
		}

		/// <summary>
		/// Updates every contact at the registrar first, then stores the contact locally. A
		/// registrar failure therefore leaves the local copy unchanged.
		/// </summary>
		public void UpdateDomainAllContacts(int packageId, int domainid, Contact contact)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				o.UpdateAllContacts(shopperId, domain.Name, contact);
			});
			DomainRegistrarDataProvider.Inst.UpdateDomainContact(packageId, domainid, contact);
		}

		/// <summary>
		/// Contacts are sent only to the registrar; unlike UpdateDomainAllContacts, nothing is
		/// stored locally.
		/// </summary>
		public void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
		{
			DomainInfo domain = _serverController.Value.GetDomain(cynedexDomainId, true);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(domain.PackageId);
			GetService(domain.PackageId, delegate (Proxy.DomainRegistrar o)
			{
				o.UpdateContacts(shopperId, domain.DomainName, contactRegistrant, contactAdmin, contactTech, contactBilling);
			});
		}

		/// <summary>
		/// Fetches and stores the registrar's view without task logging, so errors reach the
		/// caller, unlike RefreshDomainInfoByName.
		/// </summary>
		public RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
		{
			DomainInfo domain = _serverController.Value.GetDomain(cynedexDomainId, true);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(domain.PackageId);
			RegistredDomain registredDomain = GetService(domain.PackageId, (Proxy.DomainRegistrar o) => o.GetRegistredDomain(shopperId, domain.DomainName));
			DomainRegistrarDataProvider.Inst.UpdateDomain(domain.PackageId, registredDomain);
			return registredDomain;
		}

		/// <summary>
		/// Refresh failures are only logged, so this can return the earlier local data.
		/// </summary>
		public DomainRegistrarDomain GetRegistredDomain(int packageId, int id)
		{
			RefreshDomainInfoById(packageId, id);
			return DomainRegistrarDataProvider.Inst.GetDomain(packageId, id);
		}

		public DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name)
		{
			RefreshDomainInfoByName(packageId, name);
			return DomainRegistrarDataProvider.Inst.GetDomainByName(packageId, name);
		}

		/// <summary>
		/// The first argument is used as a package id for both the lookup and the refresh.
		/// </summary>
		private void RefreshDomainInfoById(int userId, int id)
		{
			RefreshDomainInfoByName(userId, DomainRegistrarDataProvider.Inst.GetDomain(userId, id).Name);
		}

		/// <summary>
		/// Returns null after logging any failure, including a missing shopper or registrar errors,
		/// so callers continue without an exception.
		/// </summary>
		public RegistredDomain RefreshDomainInfoByName(int packageId, string name)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "RefreshDomainInfoByName");
			try
			{
				string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
				RegistredDomain registredDomain = GetService(packageId, (Proxy.DomainRegistrar o) => o.GetRegistredDomain(shopperId, name));
				DomainRegistrarDataProvider.Inst.UpdateDomain(packageId, registredDomain);
				return registredDomain;
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, $"RefreshDomainInfoByName Error: PackageId={packageId}, Domain={name}.");
				return null;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// With local true, the registrar's NS records point at the package's name servers, and
		/// registrar records are optionally copied into the local zone. With local false, the
		/// registrar's default name servers are restored, and local zone records are optionally
		/// pushed to the registrar.
		/// </summary>
		public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "EnableLocalDns");
			try
			{
				// Local zone records are read before the DNS mode is switched below. They are
				// loaded only for a move back to the registrar with copying, the one case where
				// SetLocalDns_MoveRecords uses them.
				DnsRecord[] localNsRecords = ((!local && copyNsRecords) ? GetLocalNsRecords(cynedexDomainId) : null);
				// A non-zero result is a business error code and aborts before any registrar
				// change.
				int num = _serverController.Value.EnableOrDisableDomainDns(cynedexDomainId, local);
				if (num != 0)
				{
					throw BusinessErrorCodes.Throw(num);
				}
				try
				{
					SetLocalDns_MoveRecords(cynedexDomainId, local, copyNsRecords, localNsRecords);
				}
				catch
				{
					// If moving the records fails, the DNS mode is switched back before the
					// exception is logged and rethrown.
					_serverController.Value.EnableOrDisableDomainDns(cynedexDomainId, !local);
					throw;
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, $"EnableLocalDns Error: cynedexDomainId={cynedexDomainId}, enabled={local},copyNsRecords={copyNsRecords}");
				throw;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		private DnsRecord[] GetLocalNsRecords(int cynedexDomainId)
		{
			DomainInfo domain = _serverController.Value.GetDomain(cynedexDomainId, true);
			return ServiceProviderProxy.Setup(new Proxy.DNSServer(), _apiEnviromentHelper, _serverController.Value, _packageController.Value.GetPackageItem(domain.ZoneItemId).ServiceId)
				.GetZoneRecords(domain.ZoneName);
		}

		private void SetLocalDns_MoveRecords(int cynedexDomainId, bool local, bool copyNsRecords, DnsRecord[] localRecords)
		{
			DomainInfo domain = _serverController.Value.GetDomain(cynedexDomainId, true);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(domain.PackageId);
			if (local)
			{
				// The NameServers package setting is ';'-separated, and a null value yields an
				// empty list of NS records.
				string[] nameServers = _packageController.Value.GetPackageSettings(domain.PackageId, "NameServers")["NameServers"]?.Split(new char[1] { ';' }) ?? new string[0];
				GetService(domain.PackageId, delegate (Proxy.DomainRegistrar o)
				{
					o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, (from o1 in nameServers
																											   select new DnsRecord
																											   {
																												   RecordType = DnsRecordType.NS,
																												   RecordName = "@",
																												   RecordData = o1
																											   }).ToArray());
				});
				if (!copyNsRecords)
				{
					return;
				}
				try
				{
					Proxy.DNSServer dNSServer = ServiceProviderProxy.Setup(new Proxy.DNSServer(), _apiEnviromentHelper, _serverController.Value, _packageController.Value.GetPackageItem(domain.ZoneItemId).ServiceId);
					// The registrar's non-NS records replace the local zone's non-NS records. SOA
					// records are not added, and local NS records are left untouched.
					DnsRecord[] array = (from o in GetService(domain.PackageId, (Proxy.DomainRegistrar o) => o.GetDnsRecords(shopperId, domain.DomainName))
										 where o.RecordType != DnsRecordType.NS
										 select o).ToArray();
					dNSServer.DeleteZoneRecords(domain.ZoneName, (from o in dNSServer.GetZoneRecords(domain.ZoneName)
																  where o.RecordType != DnsRecordType.NS
																  select o).ToArray());
					dNSServer.AddZoneRecords(domain.ZoneName, (from o in array
															   where o.RecordType != DnsRecordType.SOA
															   select o).ToArray());
				}
				catch
				{
					// On a copy failure, the registrar's NS records are reset to its defaults
					// before rethrowing, and SetLocalDns then also switches the DNS mode back.
					DnsRecord[] records = (from o1 in GetService(domain.PackageId, (Proxy.DomainRegistrar o1) => o1.GetDefaultNameServers())
										   select new DnsRecord
										   {
											   RecordType = DnsRecordType.NS,
											   RecordName = "@",
											   RecordData = o1
										   }).ToArray();
					GetService(domain.PackageId, delegate (Proxy.DomainRegistrar o)
					{
						o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, records);
					});
					throw;
				}
			}
			else
			{
				string[] source = GetService(domain.PackageId, (Proxy.DomainRegistrar o) => o.GetDefaultNameServers());
				DnsRecord[] nsRecords = (from o in source
										 select new DnsRecord
										 {
											 RecordType = DnsRecordType.NS,
											 RecordName = "@",
											 RecordData = o
										 }).ToArray();
				if (copyNsRecords)
				{
					// Local non-NS records combined with the registrar's default NS records
					// replace every record at the registrar.
					DnsRecord[] records = (from o in localRecords.Where((DnsRecord o) => o.RecordType != DnsRecordType.NS).Union(nsRecords)
										   select o).ToArray();
					GetService(domain.PackageId, delegate (Proxy.DomainRegistrar o)
					{
						o.UpdateAllDnsRecords(shopperId, domain.DomainName, records);
					});
				}
				else
				{
					GetService(domain.PackageId, delegate (Proxy.DomainRegistrar o)
					{
						o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, nsRecords);
					});
				}
			}
		}

		/// <summary>
		/// Tries up to six times, 10 seconds apart, to set up a new domain's registrar DNS. A final
		/// failure is logged and swallowed, not rethrown, and the call blocks for the whole retry
		/// period.
		/// </summary>
		public void RefreshDomainDnsRecords(int packageId, int domainId)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "RefreshNewDomainDnsRecords");
			try
			{
				int num = 0;
				while (true)
				{
					try
					{
						string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
						DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainId);
						// When the server domain's ZoneItemId is 0, records built from the
						// package's DNS settings plus the registrar's default NS replace
						// everything at the registrar. Otherwise, only the NS records are pointed
						// at the package's name servers.
						if (_serverController.Value.GetDomain(domain.Name).ZoneItemId == 0)
						{
							DnsRecord[] records = (from o in _dnsServerController.Value.BuildDnsResourceRecords(_serverController.Value.GetDnsRecordsTotal(packageId), "", domain.Name, "").Union(from o1 in GetService(packageId, (Proxy.DomainRegistrar o1) => o1.GetDefaultNameServers())
																																														  select new DnsRecord
																																														  {
																																															  RecordType = DnsRecordType.NS,
																																															  RecordName = "@",
																																															  RecordData = o1
																																														  })
												   select o).ToArray();
							GetService(packageId, delegate (Proxy.DomainRegistrar o)
							{
								o.UpdateAllDnsRecords(shopperId, domain.Name, records);
							});
						}
						else
						{
							string[] nameServers = _packageController.Value.GetPackageSettings(packageId, "NameServers")["NameServers"]?.Split(new char[1] { ';' }) ?? new string[0];
							GetService(packageId, delegate (Proxy.DomainRegistrar o)
							{
								o.UpdateDnsRecordsByType(shopperId, domain.Name, DnsRecordType.NS, (from o1 in nameServers
																									select new DnsRecord
																									{
																										RecordType = DnsRecordType.NS,
																										RecordName = "@",
																										RecordData = o1
																									}).ToArray());
							});
						}
						// The refreshed flag is set only after a successful update. GetDnsRecords
						// checks it to decide whether to run this method first.
						DomainRegistrarDataProvider.Inst.UpdateDomainDnsRefreshed(packageId, domainId, dnsRefreshed: true);
						break;
					}
					catch (Exception)
					{
						// Example: failures on attempts 1 to 5 each sleep 10 seconds; on the sixth
						// failure num becomes 6, and the exception goes to the outer catch, after
						// about 50 seconds of waiting.
						num++;
						if (num > 5)
						{
							throw;
						}
						Thread.Sleep(10000);
					}
				}
			}
			catch (Exception ex2)
			{
				_taskManager.Value.WriteError(ex2, $"RefreshNewDomainDnsRecords Error: PackageId={packageId}, DomainId={domainId}.");
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// Adds a daily schedule, run as account 1 with PackageId 1, that carries the real package
		/// and domain ids as integer parameters. The first run is five minutes from now, and the
		/// 2000-01-01 times only give a whole-day window. Failures are logged, not thrown.
		/// </summary>
		public void AddRefreshDomainDnsRecordsTask(int packageId, int domainId)
		{
			try
			{
				_securityContext.Value.ExecuteBehalf(1, delegate
				{
					_schedulerController.Value.AddSchedule(new ScheduleInfo
					{
						PackageId = 1,
						TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH",
						ScheduleName = "Domain Registrar Dns Refresh Task",
						ScheduleType = ScheduleType.OnceADay,
						FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
						ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
						Interval = 86400,
						StartTime = DateTime.Now.AddMinutes(5.0),
						NextRun = DateTime.Now.AddMinutes(5.0),
						MaxExecutionTime = 3600,
						Priority = SchedulePriority.Lowest,
						Enabled = true,
						WeekMonthDay = 1,
						HistoriesNumber = 0,
						Parameters = new ScheduleTaskParameterInfo[2]
						{
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH",
						DataType = ScheduleTaskParameterType.Integer,
						ParameterId = "PACKAGE_ID",
						ParameterValue = packageId.ToString()
					},
					new ScheduleTaskParameterInfo
					{
						TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH",
						DataType = ScheduleTaskParameterType.Integer,
						ParameterId = "DOMAIN_ID",
						ParameterValue = domainId.ToString()
					}
						}
					});
				});
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
			}
		}

		/// <summary>
		/// A package has a shopper exactly when a shopper id is stored for it, without asking the
		/// registrar.
		/// </summary>
		public bool ShopperExists(int packageId)
		{
			return DomainRegistrarDataProvider.Inst.GetShopperId(packageId) != null;
		}

		public TopLevelDomain[] GetAvailableTopLevelDomains(int packageId)
		{
			return GetService(packageId, (Proxy.DomainRegistrar o) => o.GetAvailableTopLevelDomains());
		}

		public DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer)
		{
			return GetService(packageId, (Proxy.DomainRegistrar o) => o.GetAgreements(domain, privacy, forTransfer));
		}

		/// <summary>
		/// Only auto-renew is changed, and the other optional fields are passed as null. The local
		/// record is then refreshed from the registrar.
		/// </summary>
		public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				o.UpdateDomain(shopperId, domain.Name, null, null, renewAuto, null);
			});
			RefreshDomainInfoByName(packageId, domain.Name);
		}

		public void UpdateDomainLocked(int packageId, int domainid, bool locked)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				o.UpdateDomain(shopperId, domain.Name, locked);
			});
			RefreshDomainInfoByName(packageId, domain.Name);
		}

		/// <summary>
		/// Moves DNS records like SetLocalDns_MoveRecords but without switching the DNS mode or
		/// rolling back. It requires that the server domain has a zone item whose DNS service is
		/// reachable.
		/// </summary>
		public void SetDomainDnsIsLocal(int packageId, int domainId, bool dnsIsLocal)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "RefreshDomainInfoByName");
			try
			{
				DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainId);
				string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
				string[] nameServers;
				if (dnsIsLocal)
				{
					nameServers = _packageController.Value.GetPackageSettings(packageId, "NameServers")["NameServers"]?.Split(new char[1] { ';' }) ?? new string[0];
				}
				else
				{
					// For registrar DNS, the target name servers are the registrar's defaults.
					nameServers = GetService(packageId, (Proxy.DomainRegistrar o) => o.GetDefaultNameServers());
				}
				DomainInfo domain2 = _serverController.Value.GetDomain(domain.Name);
				int serviceId = _packageController.Value.GetPackageItem(domain2.ZoneItemId).ServiceId;
				Proxy.DNSServer dNSServer = new Proxy.DNSServer().ForService(_serverController, serviceId);
				if (!dnsIsLocal)
				{
					// The local zone's non-NS records plus the registrar's default NS records
					// replace every record at the registrar.
					DnsRecord[] records = dNSServer.GetZoneRecords(domain2.ZoneName).Where((DnsRecord o) => o.RecordType != DnsRecordType.NS).Union(from o1 in nameServers
																																					select new DnsRecord
																																					{
																																						RecordType = DnsRecordType.NS,
																																						RecordName = "@",
																																						RecordData = o1
																																					})
						.ToArray();
					GetService(packageId, delegate (Proxy.DomainRegistrar o)
					{
						o.UpdateAllDnsRecords(shopperId, domain.Name, records);
					});
				}
				else
				{
					// The registrar's NS records are pointed at the package's name servers first.
					// Then the local zone's non-NS records are replaced with the registrar's
					// non-NS, non-SOA records.
					GetService(packageId, delegate (Proxy.DomainRegistrar o)
					{
						o.UpdateDnsRecordsByType(shopperId, domain.Name, DnsRecordType.NS, (from o1 in nameServers
																							select new DnsRecord
																							{
																								RecordType = DnsRecordType.NS,
																								RecordName = "@",
																								RecordData = o1
																							}).ToArray());
					});
					DnsRecord[] array = (from o in GetService(packageId, (Proxy.DomainRegistrar o) => o.GetDnsRecords(shopperId, domain.Name))
										 where o.RecordType != DnsRecordType.NS
										 select o).ToArray();
					dNSServer.DeleteZoneRecords(domain2.ZoneName, (from o in dNSServer.GetZoneRecords(domain2.ZoneName)
																   where o.RecordType != DnsRecordType.NS
																   select o).ToArray());
					dNSServer.AddZoneRecords(domain2.ZoneName, (from o in array
																where o.RecordType != DnsRecordType.SOA
																select o).ToArray());
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, $"SetDomainDnsIsLocal Error: packageId={packageId}, Domain={domainId}, IsLocal: {dnsIsLocal}.");
				throw;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// Returns null for an unknown domain. On the first read, before DnsRefreshed is set, it
		/// runs the blocking refresh, whose errors are swallowed, so the read still follows.
		/// </summary>
		public DnsRecord[] GetDnsRecords(int packageId, int domainid, DnsRecordType? type, string name, int? offset, int? limit)
		{
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			if (domain == null)
			{
				return null;
			}
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			if (!domain.DnsRefreshed)
			{
				RefreshDomainDnsRecords(packageId, domainid);
			}
			return GetService(packageId, (Proxy.DomainRegistrar o) => o.GetDnsRecords(shopperId, domain.Name, type, name, offset, limit));
		}

		/// <summary>
		/// Read-modify-write: the new record is added to the registrar's full list, but only the
		/// set with the new record's type and name is written back.
		/// </summary>
		public void CreateRegistrarDnsRecord(int packageId, int domainid, DnsRecord record)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			List<DnsRecord> items = GetService(packageId, (Proxy.DomainRegistrar o) => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Add(record);
			UpdateRecords(packageId, shopperId, domain.Name, record.RecordType, record.RecordName, items);
		}

		/// <summary>
		/// The id has the form "&lt;Type&gt;_&lt;Name&gt;". Example: "A_www" rewrites the A/www set
		/// without the old record. First throws when no record has this id, and Enum.Parse throws
		/// on an unknown type.
		/// </summary>
		public void UpdateRegistrarDnsRecord(int packageId, int domainid, string id, DnsRecord record)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			List<DnsRecord> list = GetService(packageId, (Proxy.DomainRegistrar o) => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			list.Remove(list.First((DnsRecord o) => o.RecordIdentifier == id));
			list.Add(record);
			DnsRecordType type = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), id.Split('_')[0]);
			string value = id.Split('_')[1];
			UpdateRecords(packageId, shopperId, domain.Name, type, value, list);
			// When type and name are unchanged, the first write already included the new record,
			// so the second write is skipped.
			if (type != record.RecordType || value != record.RecordName)
			{
				UpdateRecords(packageId, shopperId, domain.Name, record.RecordType, record.RecordName, list);
			}
		}

		/// <summary>
		/// Only the registrar is updated; no local record changes.
		/// </summary>
		public void UpdateNameServers(int cynedexDomainId, string[] nameServers)
		{
			DomainInfo domain = _serverController.Value.GetDomain(cynedexDomainId, true);
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(domain.PackageId);
			GetService(domain.PackageId, delegate (Proxy.DomainRegistrar service)
			{
				service.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, (from o1 in nameServers
																								select new DnsRecord
																								{
																									RecordType = DnsRecordType.NS,
																									RecordName = "@",
																									RecordData = o1
																								}).ToArray());
			});
		}

		/// <summary>
		/// Sends only the records matching both type and name. An empty array is sent when none
		/// match, for example after the last record of a set is removed.
		/// </summary>
		private void UpdateRecords(int packageId, string shopperId, string domainName, DnsRecordType type, string name, List<DnsRecord> items)
		{
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				o.UpdateDnsRecords(shopperId, domainName, type, name, (from o1 in items
																	   where o1.RecordType == type && o1.RecordName == name
																	   select o1).ToArray());
			});
		}

		/// <summary>
		/// The remaining records replace the domain's entire registrar record list, not just the
		/// affected set.
		/// </summary>
		public void DeleteRegistrarDnsRecord(int packageId, int domainid, string id)
		{
			string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
			DomainRegistrarDomain domain = DomainRegistrarDataProvider.Inst.GetDomain(packageId, domainid);
			List<DnsRecord> items = GetService(packageId, (Proxy.DomainRegistrar o) => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Remove(items.First((DnsRecord o) => o.RecordIdentifier == id));
			_ = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), id.Split('_')[0]);
			_ = id.Split('_')[1];
			GetService(packageId, delegate (Proxy.DomainRegistrar o)
			{
				o.UpdateAllDnsRecords(shopperId, domain.Name, items.ToArray());
			});
		}

		/// <summary>
		/// Validates the package owner's profile as a registrant contact for the given domain at
		/// the registrar.
		/// </summary>
		public void ValidateContactByPackageId(int packageId, string domain)
		{
			GetService(packageId, delegate (Proxy.DomainRegistrar s)
			{
				s.ValidateContact(GetContactByPackageId(packageId), domain);
			});
		}

		private Contact GetContactByPackageId(int packageId)
		{
			UserInfoInternal user = _userController.Value.GetUserInternally(_packageController.Value.GetPackage(packageId).UserId);
			return new Contact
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
		}

		/// <summary>
		/// Uses QuotaExhausted, unlike RegisterDomain's allocated-value check. Transfers stop at
		/// the quota check, while registrations are also validated at the registrar for one year
		/// with auto-renew on and privacy off.
		/// </summary>
		public void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode)
		{
			if (_packageController.Value.GetPackageQuota(packageId, forTranfer ? "DomainRegistrar.AllowTransfer" : "DomainRegistrar.AllowRegister").QuotaExhausted)
			{
				throw BusinessErrorCodes.Throw(forTranfer ? (-4303) : (-4302));
			}
			if (!forTranfer)
			{
				GetService(packageId, delegate (Proxy.DomainRegistrar s)
				{
					s.ValidatePurchase(domain, GetContactByPackageId(packageId), true, 1, false);
				});
			}
		}

		public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
		{
			DomainRegistrarDataProvider.Inst.SetPolicyTopLevelDomains(domains);
		}

		public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
		{
			return DomainRegistrarDataProvider.Inst.GetPolicyTopLevelDomains();
		}

		public bool AnyEcProduct(int packageId)
		{
			return DomainRegistrarDataProvider.Inst.AnyEcProduct(packageId);
		}

		/// <summary>
		/// A policy TLD is included when any quota value contains every bit of its Flag. Example:
		/// Flag 4 with quota 6 gives 6 &amp; 4 = 4, so it is included; with quota 2 it gives 0, so
		/// it is excluded.
		/// </summary>
		public List<PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId)
		{
			List<int> quotaValues = DomainRegistrarDataProvider.Inst.GetEcProductTopLevelDomainsQuotaValues(packageId, planId);
			return (from o in GetPolicyTopLevelDomains()
					where quotaValues.Any((int q) => (q & o.Flag) == o.Flag)
					select o).ToList();
		}

		public int GetEcProductId(int packageId, long topLevelDomainFlag)
		{
			return DomainRegistrarDataProvider.Inst.GetEcProductId(packageId, topLevelDomainFlag);
		}

		public List<TopLevelDomainProductInfo> GetAllEcProducts()
		{
			return DomainRegistrarDataProvider.Inst.GetAllEcProducts();
		}

		/// <summary>
		/// Turns auto-renew off at the registrar for each domain on the subscription; nothing is
		/// deleted. The first failure stops the loop, and the error is logged and rethrown.
		/// </summary>
		public void DeleteBySubscriptionId(int id)
		{
			_taskManager.Value.StartTask("DOMAIN_REGISTRAR", "DeleteBySubscriptionId");
			try
			{
				foreach (DomainRegistrarDomain item in DomainRegistrarDataProvider.Inst.GetRegistredDomainBySubscriptionId(id))
				{
					string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(item.PackageId);
					GetService(item.PackageId, delegate (Proxy.DomainRegistrar o)
					{
						o.UpdateDomain(shopperId, item.Name, null, null, false, null);
					});
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex, $"DeleteBySubscriptionId Error: Id={id}.");
				throw;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// The price is looked up by the text after the last dot. Example: "shop.example.co.uk" is
		/// priced under key "uk". An unmatched key gives a null Price.
		/// </summary>
		public DomainPrice GetDomainPrice(int packageId, string domain, TopLevelDomainPriceCache cache = null)
		{
			if (cache == null)
			{
				cache = GetTopLevelDomainsPriceCached(packageId);
			}
			return new DomainPrice
			{
				Domain = domain,
				Price = cache.Tlds.Where((KeyValuePair<string, decimal?> o) => o.Key == domain.Split('.').Last()).Select((KeyValuePair<string, decimal?> o) => o.Value).FirstOrDefault()
			};
		}

		/// <summary>
		/// Suggestions are limited to the cached TLD keys. Each result is priced through
		/// GetDomainPrice, which reads the cache again per suggestion.
		/// </summary>
		public DomainPrice[] Suggest(int packageId, string query, int? count)
		{
			TopLevelDomainPriceCache priceCache = GetTopLevelDomainsPriceCached(packageId);
			return GetService(packageId, (Proxy.DomainRegistrar o) => (from o1 in o.Suggest(priceCache.ShopperId, query, priceCache.Country, priceCache.City, priceCache.Tlds.Keys.ToArray(), count)
																	   select GetDomainPrice(packageId, o1)).ToArray());
		}

		/// <summary>
		/// Double-checked caching: a quick read without the lock, then a second read inside it, so
		/// only one caller rebuilds a missing entry. Entries are keyed per package and use a
		/// 60-second sliding expiration, so any read within a minute keeps an entry alive.
		/// </summary>
		private TopLevelDomainPriceCache GetTopLevelDomainsPriceCached(int packageId)
		{
			ObjectCache memoryCache = MemoryCache.Default;
			string cacheKey = $"DomainRegistrar_Suggest_{packageId}";
			TopLevelDomainPriceCache topLevelDomainPriceCache = memoryCache.Get(cacheKey) as TopLevelDomainPriceCache;
			if (topLevelDomainPriceCache == null)
			{
				lock (_getTopLevelDomainsPriceLockObject)
				{
					topLevelDomainPriceCache = memoryCache.Get(cacheKey) as TopLevelDomainPriceCache;
					if (topLevelDomainPriceCache == null)
					{
						string shopperId = DomainRegistrarDataProvider.Inst.GetShopperId(packageId);
						List<PolicyTopLevelDoman> ecProductTopLevelDomains = GetEcProductTopLevelDomains(packageId, null);
						PackageInfo package = _packageController.Value.GetPackage(packageId);
						UserInfoInternal userInfoInternal = _userController.Value.GetUser(package.UserId);
						topLevelDomainPriceCache = new TopLevelDomainPriceCache
						{
							ShopperId = shopperId,
							Country = userInfoInternal.Country,
							City = userInfoInternal.City,
							Tlds = ecProductTopLevelDomains.ToDictionary((PolicyTopLevelDoman o) => o.Name, delegate (PolicyTopLevelDoman o)
							{
								IEcommerceController ecommerceController = _ecommerceController.Value;
								int? productId = o.ProductId;
								// Uses the policy's ProductId when set, otherwise looks it up by
								// flag. The price is the first one covering one year (Year 1,
								// Month 12, or Day 365 or 366), or null if none does. Duplicate
								// TLD names make ToDictionary throw.
								return ecommerceController.GetProductPrices(productId.HasValue ? productId.GetValueOrDefault() : GetEcProductId(packageId, o.Flag), false).FirstOrDefault((ProductPrice price) => (price.IntervalUnit == PriceIntervalUnit.Year && price.Interval == 1) || (price.IntervalUnit == PriceIntervalUnit.Month && price.Interval == 12) || (price.IntervalUnit == PriceIntervalUnit.Day && price.Interval == 365) || (price.IntervalUnit == PriceIntervalUnit.Day && price.Interval == 366))?.Price;
							})
						};
						// Runs inside the lock, and the value returned by AddOrGetExisting is not
						// used, so the caller gets the object built here.
						memoryCache.AddOrGetExisting(cacheKey, topLevelDomainPriceCache, new CacheItemPolicy
						{
							SlidingExpiration = TimeSpan.FromSeconds(60.0)
						});
					}
				}
			}
			return topLevelDomainPriceCache;
		}

		public int GetQuotaIdByName(string quotaName)
		{
			return DomainRegistrarDataProvider.Inst.GetQuotaIdByName(quotaName);
		}

		public bool DomainExists(string domain)
		{
			return DomainRegistrarDataProvider.Inst.DomainExists(domain);
		}
	}
}
