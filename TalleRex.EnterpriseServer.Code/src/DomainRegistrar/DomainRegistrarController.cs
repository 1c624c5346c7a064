/*
 * Connects hosting packages to an external domain registrar. It checks quotas, creates the
 * hosting-side domain, places registrar orders, copies the results into local tables and keeps DNS
 * records in step between the registrar and the local DNS server. Many public methods first read
 * the package's shopper id from DomainRegistrarDataProvider, then call the registrar through the
 * private GetService helpers. Those helpers build a new Godaddy client for the test or production
 * environment, chosen from the package owner's settings. Registrar state is copied back through
 * RefreshDomainInfoByName, which logs its failures instead of throwing. Long operations run inside
 * task-manager tasks, and each new registration queues a one-off scheduled job that later pushes
 * DNS records to the registrar.
 */
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DnsServers;
using TalleRex.EnterpriseServer.Code.DomainRegistrar.ApiClient;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.DomainRegistrar
{
	public class DomainRegistrarController : IDomainRegistrarController
	{
		private readonly ApiEnviromentHelper _apiEnvironmentHelper;
		private readonly IDataProvider _dataProvider;
		/// <summary>
		/// The Defer-wrapped collaborators are reached through .Value each time they are used, not
		/// in the constructor.
		/// </summary>
		private readonly TalleRex.Base.Defer.Defer<IDnsServerController> _dnsServerController;
		private readonly TalleRex.Base.Defer.Defer<IEcommerceController> _ecommerceController;
		private readonly DomainRegistrarDataProvider _domainRegistrarDataProvider;
		private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
		private readonly TalleRex.Base.Defer.Defer<ISchedulerController> _schedulerController;
		private readonly SecurityContext _securityContext;
		private readonly TalleRex.Base.Defer.Defer<IServerController> _serverController;
		private readonly ITaskManager _taskManager;
		private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;
		/// <summary>
		/// Serializes filling of the per-package price cache in GetTopLevelDomainsPriceCached. The
		/// cache itself is MemoryCache.Default, which is shared by the whole process.
		/// </summary>
		private readonly object _getTopLevelDomainsPriceLockObject = new object();

		public DomainRegistrarController(
			SecurityContext securityContext,
			TalleRex.Base.Defer.Defer<IPackageController> packageController,
			TalleRex.Base.Defer.Defer<IUserController> userController,
			TalleRex.Base.Defer.Defer<IServerController> serverController,
			TalleRex.Base.Defer.Defer<IDnsServerController> dnsServerController,
			TalleRex.Base.Defer.Defer<ISchedulerController> schedulerController,
			ITaskManager taskManager,
			IDataProvider dataProvider,
			ApiEnviromentHelper apiEnvironmentHelper,
			TalleRex.Base.Defer.Defer<IEcommerceController> ecommerceController,
			DomainRegistrarDataProvider domainRegistrarDataProvider
		)
		{
			_ecommerceController = ecommerceController;
			_domainRegistrarDataProvider = domainRegistrarDataProvider;
			_apiEnvironmentHelper = apiEnvironmentHelper;
			_taskManager = taskManager;
			_securityContext = securityContext;
			_packageController = packageController;
			_userController = userController;
			_serverController = serverController;
			_dnsServerController = dnsServerController;
			_schedulerController = schedulerController;
			_dataProvider = dataProvider;
		}

		public int[] GetAvailablePeriods(int packageId)
		{
			// Asks the registrar for the periods it offers. The environment comes from the
			// package's test-mode setting.
			return GetService(packageId, s => s.GetAvailablePeriods());
		}

		public void TestSettings(DomainRegistrarEnv env, GodaddySettings settings)
		{
			// The environment is passed in directly and the package id is 0, so no package setting
			// is read.
			GetService(env, 0, s => s.TestSettings(settings));
		}

		public DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer)
		{
			return GetService(packageId, s => s.CheckDomain(domain, forTransfer));
		}

		public bool ServiceExists(int packageId)
		{
			// The package has a registrar service only when the stored service id is positive; 0
			// or a negative id counts as none.
			return _domainRegistrarDataProvider.GetPackageServiceId(packageId) > 0;
		}

		public void CreateOrUpdateShopper(int packageId, string password)
		{
			// The registrar is contacted only when no shopper id is stored yet. If a shopper id
			// already exists, the method returns without calling the registrar.
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);

			if (shopperId == null)
			{
				shopperId = GetService(packageId,
					s => s.CreateShopper(
							GetServerShopperByUserId(_packageController.Value.GetPackage(packageId).UserId),
							password
						)
				);

				// The new shopper id is stored against the package, so later calls such as
				// RegisterDomain can find it.
				_domainRegistrarDataProvider.SetShopperId(packageId, shopperId);
				return;
			}

		}

		public int? GetRegistredDomainIdByCynedexDomainId(int id)
		{
			// Returns null instead of throwing when the current security context cannot access the
			// hosting domain.
			if (!_securityContext.HasAccessToDomain(id))
				return null;
			return _domainRegistrarDataProvider.GetRegistredDomainIdByCynedexDomainId(id);
		}

		public void UpdateShopperInfo(int packageId)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);

			// Nothing is sent when the package has no shopper or no registrar service, so this can
			// be called for any package without checking first.
			if (shopperId == null || !ServiceExists(packageId))
			{
				return;
			}

			GetService(packageId,
				s => s.UpdateShopper(
						shopperId,
						GetServerShopperByUserId(_packageController.Value.GetPackage(packageId).UserId)
					)
			);
		}

		public void UpdateShopperInfoByUserId(int userid)
		{
			// Lazy loads the user's profile at most once, and only if at least one package needs
			// it. That single Shopper is then shared by every package update in the loop.
			var shopperInfo = new Lazy<Shopper>(() => GetServerShopperByUserId(userid));

			var packages = _packageController.Value.GetPackages(userid).Select(o => o.PackageId);

			foreach (var package in packages)
			{
				var shopperId = _domainRegistrarDataProvider.GetShopperId(package);

				// Packages without a shopper or without a registrar service are skipped.
				if (shopperId == null || !ServiceExists(package))
				{
					continue;
				}

				GetService(package,
					s => s.UpdateShopper(
							shopperId,
							shopperInfo.Value
						)
				);
			}
		}

		public Base.DomainRegistrar.DomainRegistrarDomain[] GetRegistredDomains(int packageId)
		{
			return _domainRegistrarDataProvider.GetDomains(packageId).ToArray();
		}

		public void RegiseterDomain(int packageId, string domain, int subscriptionId, bool privacy)
		{
			// Auto-renew is always on here. The period in years comes from the subscription's
			// price interval, and the contact comes from the package owner. Local DNS is enabled
			// only when the package context has the DNS resource group.
			RegisterDomain(
				packageId, domain,
				true, GetSubscriptionInterval(subscriptionId),
				privacy,
				GetContactByPackageId(packageId),
				_packageController.Value.GetPackageContext(packageId).Groups.ContainsKey(ResourceGroups.Dns),
				subscriptionId
			);
		}

		public void TransferrDomain(int packageId, string domain, string authInfo, int subscriptionId, bool privacy)
		{
			// Auto-renew is always on for transfers started here. The period comes from the
			// subscription, as for registrations.
			OrderDomainTransfer(
				packageId, domain, GetSubscriptionInterval(subscriptionId),
				true,
				privacy,
				authInfo, subscriptionId);
		}

		public void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId)
		{
			// Throws the business error when the AllowRegister quota allocation is zero or
			// negative, before anything is created.
			if (_packageController.Value.GetPackageQuota(packageId, "DomainRegistrar.AllowRegister").QuotaAllocatedValue <= 0) throw BusinessErrorCodes.Exception(-4302);  // Check Quota

			// Lower-casing keeps the hosting domain, the registrar call and the local record
			// consistent. A null domain stays null.
			domain = domain?.ToLower();

			// The hosting domain is created before the registrar order, so its id can be stored
			// with the local registrar record. A negative return is an error code, which is turned
			// into an exception.
			var cynedexDomainId = _serverController.Value.AddDomainWithProvisioning(
				packageId,
				domain,
				DomainType.Domain, false, 0, 0, false, false, false, null);

			if (cynedexDomainId < 0) throw BusinessErrorCodes.Exception(cynedexDomainId);

			try
			{
				var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
				// If the package has no stored shopper, the registrar receives a null shopper id.
				var domainId = GetService(packageId, o => o.RegisterDomain(shopperId, domain, contact, autoRenew, periodYears, privacy));

				var id = _domainRegistrarDataProvider.CreateDomain(packageId, contact, autoRenew, periodYears, privacy, domain, domainId, subscriptionId, cynedexDomainId);
				// A failure to enable local DNS is swallowed, so the registration still succeeds
				// and the DNS refresh task is still queued.
				if (enableLocalDns)
				{
					try
					{
						SetLocalDns(cynedexDomainId, true, false);
					}
					catch { }
				}
				// RefreshDomainInfoByName logs its own errors and returns null, so it does not
				// undo the registration.
				RefreshDomainInfoByName(packageId, domain);
				AddRefreshDomainDnsRecordsTask(packageId, id);
			}
			catch
			{
				// Any failure after the hosting domain was created deletes that domain again, then
				// rethrows. A registrar order that already succeeded is not cancelled here.
				_dataProvider.DeleteDomain(_securityContext.User.UserId, cynedexDomainId);
				throw;
			}
		}

		public void DeleteDomainByName(int packageId, string name)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "DeleteDomainByName"))
			{
				try
				{
					// The lookup refreshes the local record from the registrar first. If no local
					// record exists by that name, nothing is deleted.
					var domain = GetRegistredDomainByName(packageId, name);
					if (domain == null) return;

					var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
					// The registrar deletion is passed as a callback, so the data provider decides
					// when it runs relative to the local delete.
					_domainRegistrarDataProvider.DeleteDomain(packageId, domain.Id, () =>
					{
						GetService(packageId, o => o.DeleteDomain(shopperId, domain.Name));
					});
				}
				catch (Exception e)
				{
					// Errors are logged with the package and domain, then rethrown to the caller.
					_taskManager.WriteError(e, $"DeleteDomainByName Error: PackageId={packageId}, Domain={name}.");
					throw;
				}
			}
		}

		public void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "OrderDomainTransfer"))
			{
				// Transfers need the AllowTransfer quota, which is checked the same way as the
				// register quota.
				if (_packageController.Value.GetPackageQuota(packageId, "DomainRegistrar.AllowTransfer").QuotaAllocatedValue <= 0) throw BusinessErrorCodes.Exception(-4303);  // Check Quota

				domain = domain?.ToLower();

				// A hosting domain that already exists for this name is reused. Only when none
				// exists is a new one created.
				var existingCynedexDomainId = _domainRegistrarDataProvider.GetExistingDomainId(packageId, domain);
				var cynedexDomainId = existingCynedexDomainId ?? _serverController.Value.AddDomainWithProvisioning(
					packageId,
					domain,
					DomainType.Domain, false, 0, 0, false, false, false, null
				);
				if (cynedexDomainId < 0) throw BusinessErrorCodes.Exception(cynedexDomainId);

				try
				{
					var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
					var userinfo = _userController.Value.GetUserInternally(_packageController.Value.GetPackage(packageId).UserId);
					// The transfer contact is built from the package owner's profile. Phone and
					// fax go through Contact.ParsePhoneNumber.
					var contact = new Contact
					{
						FirstName = userinfo.FirstName,
						LastName = userinfo.LastName,
						Org = userinfo.CompanyName,
						Email = userinfo.Email,
						Address1 = userinfo.Address,
						City = userinfo.City,
						State = userinfo.State,
						Zip = userinfo.Zip,
						Country = userinfo.Country,
						Phone = Contact.ParsePhoneNumber(userinfo.PrimaryPhone),
						Fax = Contact.ParsePhoneNumber(userinfo.Fax)
					};
					// The registrar receives the contact as a string. The local record is created
					// without a contact and filled in afterwards by UpdateDomainAllContacts.
					var domainId = GetService(packageId, o => o.OrderDomainTransfer(shopperId, domain, period, renewAuto, privacy, authInfo, contact.ToString()));
					var id = _domainRegistrarDataProvider.CreateDomain(packageId, null, renewAuto, period, privacy, domain, domainId, subscriptionId, cynedexDomainId);

					RefreshDomainInfoByName(packageId, domain);

					try
					{
						// Applies the owner contact to the domain at the registrar and in the
						// local record. A failure here is only logged, so the transfer order
						// stands.
						UpdateDomainAllContacts(packageId, id, contact);
					}
					catch (Exception e)
					{
						_taskManager.WriteError(e, $"UpdateDomainContact Error: packageId={packageId}, Domain={domain}.");
					}
				}
				catch
				{
					// Only a hosting domain created by this call is deleted on failure. A domain
					// that existed before the transfer is kept.
					if (existingCynedexDomainId == null)
					{
						_dataProvider.DeleteDomain(_securityContext.User.UserId, cynedexDomainId);
					}
					throw;
				}
			}
		}

		public void OrderPrivacy(int packageId, int domainid)
		{
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var user = _userController.Value.GetUserInternally(_packageController.Value.GetPackage(packageId).UserId);
			// The privacy order is placed in the owner's full name, formed as first name, a space,
			// then last name.
			var orderId = GetService(packageId, o => o.OrderDomainPrivacy(shopperId, domain.Name, user.FirstName + " " + user.LastName));
			// Keeps the registrar's order id locally; DeletePrivacy clears it by storing null.
			_domainRegistrarDataProvider.SetDomainPrivacyOrder(packageId, domainid, orderId);
			RefreshDomainInfoById(packageId, domainid);
		}

		public void DeletePrivacy(int packageId, int domainid)
		{
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			GetService(packageId, o => o.DeleteDomainPrivacy(shopperId, domain.Name));
			_domainRegistrarDataProvider.SetDomainPrivacyOrder(packageId, domainid, null);
			RefreshDomainInfoById(packageId, domainid);
		}

		public void OrderRenewal(int packageId, int domainid, int period)
		{
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			// Only the registrar is called. The local record is not changed or refreshed here.
			GetService(packageId, o => o.OrderDomainRenewal(shopperId, domain.Name, period));
		}

		public void UpdateDomainAllContacts(int packageId, int domainid, Contact contact)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			// The registrar is updated first. If it throws, the local contact is not written, so
			// the two copies never diverge this way.
			GetService(packageId, o => o.UpdateAllContacts(shopperId, domain.Name, contact));
			_domainRegistrarDataProvider.UpdateDomainContact(packageId, domainid, contact);
		}

		public void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
		{
			// Works from the hosting domain id. The package, and so the shopper and environment,
			// come from that domain. Only the registrar is updated; nothing is stored locally.
			var domain = _serverController.Value.GetDomain(cynedexDomainId);
			var shopperId = _domainRegistrarDataProvider.GetShopperId(domain.PackageId);
			GetService(domain.PackageId, o => o.UpdateContacts(shopperId, domain.DomainName, contactRegistrant, contactAdmin, contactTech, contactBilling));
		}

		///<summary>
		/// Retrieves all information about registrar domain by hosting domain id, bypassing database.
		/// Updates database.
		///</summary>
		public RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
		{
			var domain = _serverController.Value.GetDomain(cynedexDomainId);

			var shopperId = _domainRegistrarDataProvider.GetShopperId(domain.PackageId);

			var registredDomain = GetService(domain.PackageId, o => o.GetRegistredDomain(shopperId, domain.DomainName));

			_domainRegistrarDataProvider.UpdateDomain(domain.PackageId, registredDomain);
			return registredDomain;
		}

		public Base.DomainRegistrar.DomainRegistrarDomain GetRegistredDomain(int packageId, int id)
		{
			// The refresh logs its own failures, so the local record may be returned without being
			// refreshed.
			RefreshDomainInfoById(packageId, id);
			return _domainRegistrarDataProvider.GetDomain(packageId, id);
		}

		public Base.DomainRegistrar.DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name)
		{
			// Used by DeleteDomainByName. Returns null when no local record with that name exists
			// after the refresh attempt.
			RefreshDomainInfoByName(packageId, name);
			return _domainRegistrarDataProvider.GetDomainByName(packageId, name);
		}

		public RegistredDomain RefreshDomainInfoByName(int packageId, string name)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "RefreshDomainInfoByName"))
			{
				try
				{
					var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
					// Asks the registrar for the domain's current state and writes it over the
					// local record.
					var domain = GetService(packageId, o => o.GetRegistredDomain(shopperId, name));
					_domainRegistrarDataProvider.UpdateDomain(packageId, domain);
					return domain;
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e, $"RefreshDomainInfoByName Error: PackageId={packageId}, Domain={name}.");
					// Errors are logged and null is returned, so callers such as RegisterDomain
					// and OrderDomainTransfer are never interrupted by a refresh failure.
					return null;
				}
			}
		}

		public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "EnableLocalDns"))
			{
				try
				{
					// When DNS moves away from local and records are to be copied, the local zone
					// records are read before the switch below changes hosting DNS.
					var localRecords = !local && copyNsRecords ? GetLocalNsRecords(cynedexDomainId) : null;

					var error = _serverController.Value.EnableOrDisableDomainDns(cynedexDomainId, local);

					// A non-zero result from the switch is an error code, and it is thrown as a
					// business exception.
					if (error != 0) throw BusinessErrorCodes.Exception(error);

					try
					{
						SetLocalDns_MoveRecords(cynedexDomainId, local, copyNsRecords, localRecords);
					}
					catch
					{
						// If moving records fails, the hosting DNS switch is turned back to its
						// previous state before the exception is rethrown.
						_serverController.Value.EnableOrDisableDomainDns(cynedexDomainId, !local);
						throw;
					}
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e, $"EnableLocalDns Error: cynedexDomainId={cynedexDomainId}, enabled={local},copyNsRecords={copyNsRecords}");
					throw;
				}
			}
		}

		public void RefreshDomainDnsRecords(int packageId, int domainId)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "RefreshNewDomainDnsRecords"))
			{
				try
				{
					var errorCount = 0;
					// Retries the whole refresh. Each attempt re-reads the shopper, domain and
					// hosting domain, so data that arrives late is picked up. With the check
					// errorCount > 5, the sixth consecutive failure is rethrown, after about 50
					// seconds of sleeping in total.
					while (true)
					{
						// Checked before every attempt, so a cancelled task stops between retries.
						// OperationCanceledException is rethrown below instead of being logged.
						_taskManager.InterruptionPoint();
						try
						{
							var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
							var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainId);
							var cynedexDomain = _serverController.Value.GetDomain(domain.Name);
							// A non-zero ZoneItemId means the hosting side has a DNS zone. In that
							// case only the registrar's NS records are replaced with the package's
							// name servers.
							if (cynedexDomain.ZoneItemId != 0)
							{
								// NAME_SERVERS is a semicolon-separated list. For example,
								// "ns1;ns2" gives two NS records for "@". A missing value gives an
								// empty array.
								var nameServers = _packageController.Value.GetPackageSettings(packageId, UserSettings.NAME_SERVERS)[UserSettings.NAME_SERVERS]?.Split(';') ?? new string[0];

								GetService(packageId, o => o.UpdateDnsRecordsByType(shopperId, domain.Name, DnsRecordType.NS, nameServers.Select(o1 => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o1 }).ToArray()));
							}
							else
							{
								// With no local zone, records built from the package's DNS records
								// for the domain are combined with the registrar's default name
								// servers. Together they replace every record at the registrar.
								var records = _dnsServerController.Value.BuildDnsResourceRecords(_serverController.Value.GetDnsRecordsTotal(packageId), "", domain.Name, "")
									.Union(GetService(packageId, o => o.GetDefaultNameServers()).Select(o1 => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o1 }))
									.ToArray();

								GetService(packageId, o => o.UpdateAllDnsRecords(shopperId, domain.Name, records));
							}
							// Marks the domain so GetDnsRecords no longer triggers this refresh.
							_domainRegistrarDataProvider.UpdateDomainDnsRefreshed(packageId, domainId, true);
							break;
						}
						catch (Exception)
						{
							errorCount++;
							if (errorCount > 5) throw;
							Thread.Sleep(10 * 1000);
						}
					}

				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e, $"RefreshNewDomainDnsRecords Error: PackageId={packageId}, DomainId={domainId}.");
					// Any failure other than cancellation is logged and swallowed, so callers
					// cannot tell whether the refresh succeeded.
					return;
				}
			}
		}

		public void AddRefreshDomainDnsRecordsTask(int packageId, int domainId)
		{
			try
			{
				// The schedule is added through ExecuteBehalf with 1 and stored with PackageId 1,
				// not under the domain's package. The target package and domain travel as task
				// parameters.
				_securityContext.ExecuteBehalf(1, () =>
				_schedulerController.Value.AddScheduleInternal(new ScheduleInfo
				{
					PackageId = 1,
					TaskId = "SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH",
					ScheduleName = "Domain Registrar Dns Refresh Task",
					ScheduleType = ScheduleType.Once,
					FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
					ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
					Interval = 60 * 60 * 24,
					StartTime = DateTime.Now.AddMinutes(5),
					NextRun = DateTime.Now.AddMinutes(5),
					MaxExecutionTime = 3600,
					Priority = SchedulePriority.Highest,
					Enabled = true,
					MonthDay = 1,
					WeekDays = ScheduleWeekDays.Sunday,
					HistoriesNumber = 0,

					Parameters = new[]{
					new ScheduleTaskParameterInfo
					{
						// The task parameters carry the target package and domain ids as integer
						// strings. The scheduled task identified by this TaskId reads them by
						// ParameterId.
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
				}));
			}
			catch (Exception e)
			{
				// Scheduling failures are logged only, so a registration still completes without
				// the delayed DNS refresh.
				_taskManager.WriteError(e);
			}
		}

		public bool ShopperExists(int packageId)
		{
			return _domainRegistrarDataProvider.GetShopperId(packageId) != null;
		}

		public TopLevelDomain[] GetAvailableTopLevelDomains(int packageId)
		{
			return GetService(packageId, o => o.GetAvailableTopLevelDomains());
		}

		public DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer)
		{
			return GetService(packageId, o => o.GetAgreements(domain, privacy, forTransfer));
		}

		public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			// Only the auto-renew argument is set; the other optional arguments are null. The
			// local copy is then refreshed from the registrar.
			GetService(packageId, o => o.UpdateDomain(shopperId, domain.Name, null, null, renewAuto, null));
			RefreshDomainInfoByName(packageId, domain.Name);
		}

		public void UpdateDomainLocked(int packageId, int domainid, bool locked)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			// Same pattern as UpdateDomainRenewAuto, but the lock flag goes in the first optional
			// position.
			GetService(packageId, o => o.UpdateDomain(shopperId, domain.Name, locked, null, null, null));
			RefreshDomainInfoByName(packageId, domain.Name);
		}

		/// <summary>
		/// Errors are logged and rethrown, so callers are told when this method fails.
		/// </summary>
		public void SetDomainDnsIsLocal(int packageId, int domainId, bool dnsIsLocal)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "RefreshDomainInfoByName"))
			{
				try
				{
					var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainId);
					var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
					string[] nameServers;

					if (dnsIsLocal)
					{
						// Local DNS: the package's name servers. Registrar DNS: the registrar's
						// default name servers.
						nameServers = _packageController.Value.GetPackageSettings(packageId, UserSettings.NAME_SERVERS)[UserSettings.NAME_SERVERS]?.Split(';') ?? new string[0];
					}
					else
					{
						nameServers = GetService(packageId, o => o.GetDefaultNameServers());
					}

					var cynedexDomain = _serverController.Value.GetDomain(domain.Name);
					// Finds the DNS service that hosts the domain's zone, through the zone's
					// package item.
					var serviceId = _packageController.Value.GetPackageItem(cynedexDomain.ZoneItemId).ServiceId;
					var dnsServerProxy = ServiceProxyExtensions.ForService(new DNSServerProxy(), _serverController, serviceId, null, null);

					if (!dnsIsLocal)
					{
						// Moving DNS to the registrar: the local zone's non-NS records plus the
						// chosen NS records replace everything at the registrar.
						var records = dnsServerProxy.GetZoneRecords(cynedexDomain.ZoneName)
							.Where(o => o.RecordType != DnsRecordType.NS)
							.Union(
								nameServers.Select(o1 => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o1 })
							).ToArray();

						GetService(packageId, o => o.UpdateAllDnsRecords(shopperId, domain.Name, records));
					}
					else
					{
						// Moving DNS to local: the registrar's NS records point to the package's
						// name servers first. Then the local zone's non-NS records are replaced by
						// the registrar's non-NS records, with SOA left out.
						GetService(packageId, o => o.UpdateDnsRecordsByType(shopperId, domain.Name, DnsRecordType.NS, nameServers.Select(o1 => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o1 }).ToArray()));

						var nsRecords = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name))
							.Where(o => o.RecordType != DnsRecordType.NS)
							.ToArray();

						dnsServerProxy.DeleteZoneRecords(cynedexDomain.ZoneName, dnsServerProxy.GetZoneRecords(cynedexDomain.ZoneName).Where(o => o.RecordType != DnsRecordType.NS).ToArray());
						dnsServerProxy.AddZoneRecords(cynedexDomain.ZoneName, nsRecords.Where(o => o.RecordType != DnsRecordType.SOA).ToArray());
					}
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e, $"SetDomainDnsIsLocal Error: packageId={packageId}, Domain={domainId}, IsLocal: {dnsIsLocal}.");
					throw;
				}
			}
		}

		public DnsRecord[] GetDnsRecords(int packageId, int domainid, DnsRecordType? type, string name, int? offset, int? limit)
		{
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			if (domain == null)
			{
				// Returns null, not an empty array, when the package has no such local domain.
				return null;
			}

			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);

			if (!domain.DnsRefreshed)
			{
				// Runs the full DNS refresh synchronously the first time. With retries this can
				// block for nearly a minute, and failures are only logged.
				RefreshDomainDnsRecords(packageId, domainid);
			}

			return GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name, type, name, offset, limit));
		}

		public void CreateRegistrarDnsRecord(int packageId, int domainid, DnsRecord record)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			// Reads every record from the registrar, adds the new one, then sends only the group
			// with the new record's type and name.
			var items = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Add(record);
			UpdateRecords(packageId, shopperId, domain.Name, record.RecordType, record.RecordName, items);
		}

		public void UpdateRegistrarDnsRecord(int packageId, int domainid, string id, DnsRecord record)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			var items = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			// First throws InvalidOperationException when no record has the given identifier.
			items.Remove(items.First(o => o.RecordIdentifier == id));
			items.Add(record);
			var recordType = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), id.Split('_')[0]);
			// The identifier is the record type, an underscore, then the name. Splitting at the
			// first underscore only keeps names that contain underscores. For example,
			// "TXT__dmarc" gives type TXT and name "_dmarc".
			var recordName = id.Split(new[] { '_' }, 2)[1];
			// Rewrites the old type and name group without the old record. If the type or name
			// changed, the new record's group is also rewritten. For example, changing "A_www" to
			// a CNAME for "www" sends the A group without that record, then the CNAME group with
			// the new record.
			UpdateRecords(packageId, shopperId, domain.Name, recordType, recordName, items);
			if (recordType != record.RecordType || recordName != record.RecordName)
				UpdateRecords(packageId, shopperId, domain.Name, record.RecordType, record.RecordName, items);
		}

		public void UpdateNameServers(int cynedexDomainId, string[] nameServers)
		{
			var domain = _serverController.Value.GetDomain(cynedexDomainId);
			var shopperId = _domainRegistrarDataProvider.GetShopperId(domain.PackageId);
			// Replaces only the NS records at the registrar. Each name server becomes an "@" NS
			// record.
			GetService(domain.PackageId, service => service.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, nameServers.Select(o1 =>new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o1 }).ToArray()));
		}

		public void DeleteRegistrarDnsRecord(int packageId, int domainid, string id)
		{
			var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
			var domain = _domainRegistrarDataProvider.GetDomain(packageId, domainid);
			var items = GetService(packageId, o => o.GetDnsRecords(shopperId, domain.Name)).ToList();
			items.Remove(items.First(o => o.RecordIdentifier == id));
			var recordType = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), id.Split('_')[0]);
			var recordName = id.Split('_')[1];
			// The remaining records replace the whole record set at the registrar.
			GetService(packageId, o => o.UpdateAllDnsRecords(shopperId, domain.Name, items.ToArray()));
		}

		public void ValidateContactByPackageId(int packageId, string domain)
		{
			// The contact is built from the package owner's profile, the same way as for
			// registration.
			GetService(packageId, s => s.ValidateContact(GetContactByPackageId(packageId), domain));
		}

		public void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode)
		{
			// Uses QuotaExhausted, unlike RegisterDomain and OrderDomainTransfer, which compare
			// the allocated value with zero.
			if (_packageController.Value.GetPackageQuota(packageId, forTranfer ? "DomainRegistrar.AllowTransfer" : "DomainRegistrar.AllowRegister").QuotaExhausted)
				throw BusinessErrorCodes.Exception(forTranfer ? -4303 : -4302);

			if (!forTranfer)
				GetService(packageId, s => s.ValidatePurchase(domain, GetContactByPackageId(packageId), true, 1, false));
		}

		public void SetPolicyTopLevelDomains(Base.DomainRegistrar.PolicyTopLevelDoman[] domains)
		{
			_domainRegistrarDataProvider.SetPolicyTopLevelDomains(domains);
		}

		public List<Base.DomainRegistrar.PolicyTopLevelDoman> GetPolicyTopLevelDomains()
		{
			return _domainRegistrarDataProvider.GetPolicyTopLevelDomains();
		}

		public bool AnyEcProduct(int packageId)
		{
			return _domainRegistrarDataProvider.AnyEcProduct(packageId);
		}

		public List<Base.DomainRegistrar.PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId)
		{
			var quotaValues = _domainRegistrarDataProvider.GetEcProductTopLevelDomainsQuotaValues(packageId, planId);
			// A policy TLD is kept when any quota value contains all of its flag bits. For
			// example, flag 4 with quota values {6} gives 6 & 4 = 4, so it is kept; with {3} it is
			// dropped.
			return GetPolicyTopLevelDomains().Where(o => quotaValues.Any(q => (q & o.Flag) == o.Flag)).ToList();
		}

		public int GetEcProductId(int packageId, long topLevelDomainFlag)
		{
			return _domainRegistrarDataProvider.GetEcProductId(packageId, topLevelDomainFlag);
		}

		public List<Base.DomainRegistrar.TopLevelDomainProductInfo> GetAllEcProducts()
		{
			return _domainRegistrarDataProvider.GetAllEcProducts();
		}

		public void DeleteBySubscriptionId(int id)
		{
			using (_taskManager.StartTask("DOMAIN_REGISTRAR", "DeleteBySubscriptionId"))
			{
				try
				{
					// Each domain on the subscription gets auto-renew turned off at the registrar.
					// Local records are not deleted here. The first failure stops the loop and is
					// logged and rethrown.
					foreach (var domain in _domainRegistrarDataProvider.GetRegistredDomainBySubscriptionId(id))
					{
						var shopperId = _domainRegistrarDataProvider.GetShopperId(domain.PackageId);
						GetService(domain.PackageId, o => o.UpdateDomain(shopperId, domain.Name, null, null, false, null));
					}
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e, $"DeleteBySubscriptionId Error: Id={id}.");
					throw;
				}
			}
		}

		public DomainPrice GetDomainPrice(int packageId, string domain, DomainRegistrarController.TopLevelDomainPriceCache cache = null)
		{
			// Suggest calls this once per suggestion without a cache argument, so each call takes
			// this branch and reads the cache itself.
			if (cache == null) cache = GetTopLevelDomainsPriceCached(packageId);

			return new DomainPrice
			{
				Domain = domain,
				Price = cache.Tlds.Where(o => o.Key == domain.Split('.').Last()).Select(o => o.Value).FirstOrDefault()
			};
		}

		public DomainPrice[] Suggest(int packageId, string query, int? count)
		{
			var cache = GetTopLevelDomainsPriceCached(packageId);

			// The registrar is given the shopper, the owner's country and city, and the cached TLD
			// names, so suggestions stay within TLDs the package can buy.
			return GetService(packageId, o =>
			  o.Suggest(cache.ShopperId, query, cache.Country, cache.City, cache.Tlds.Keys.ToArray(), count).Select(o1 => GetDomainPrice(packageId, o1)).ToArray()
			);
		}

		public int GetQuotaIdByName(string quotaName)
		{
			return _domainRegistrarDataProvider.GetQuotaIdByName(quotaName);
		}

		public bool DomainExists(string domain)
		{
			return _domainRegistrarDataProvider.DomainExists(domain);
		}

		#region HelperFuncions

		private Shopper GetServerShopperByUserId(int userId)
		{
			var user = _userController.Value.GetUserInternally(userId);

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

		private int GetSubscriptionInterval(int subscriptionId)
		{
			var priceInfo = _ecommerceController.Value.GetSubscriptionPrice(subscriptionId);
			var result = 1;
			// Day intervals are divided by the number of days in the current calendar year, then
			// rounded up. For example, 730 days in a 365-day year gives 2.
			if (priceInfo.IntervalUnit == PriceIntervalUnit.Day)
				result = (int)Math.Ceiling((decimal)priceInfo.Interval / (decimal)(new DateTime(DateTime.Now.Year + 1, 1, 1) - new DateTime(DateTime.Now.Year, 1, 1)).TotalDays);
			if (priceInfo.IntervalUnit == PriceIntervalUnit.Month)
				result = (int)Math.Ceiling((decimal)priceInfo.Interval / 12M);
			if (priceInfo.IntervalUnit == PriceIntervalUnit.Year)
				result = priceInfo.Interval;
			return result;
		}

		private void RefreshDomainInfoById(int userId, int id)
		{
			var domain = _domainRegistrarDataProvider.GetDomain(userId, id);
			// The first argument is passed on as the package id to both calls.
			RefreshDomainInfoByName(userId, domain.Name);
		}

		private DnsRecord[] GetLocalNsRecords(int cynedexDomainId)
		{
			var domain = _serverController.Value.GetDomain(cynedexDomainId);
			var package = _packageController.Value.GetPackageItem(domain.ZoneItemId);
			// Reads every record in the hosting zone from the DNS service that owns the zone's
			// package item.
			var dnsServerProxy = ServiceProviderHelper.Setup(new DNSServerProxy(), _apiEnvironmentHelper, _serverController.Value, package.ServiceId);
			return dnsServerProxy.GetZoneRecords(domain.ZoneName);
		}

		private void SetLocalDns_MoveRecords(int cynedexDomainId, bool local, bool copyNsRecords, DnsRecord[] localRecords)
		{
			var domain = _serverController.Value.GetDomain(cynedexDomainId);
			var shopperId = _domainRegistrarDataProvider.GetShopperId(domain.PackageId);

			if (local)
			{
				var nameServers = _packageController.Value.GetPackageSettings(domain.PackageId, UserSettings.NAME_SERVERS)[UserSettings.NAME_SERVERS]?.Split(';') ?? new string[0];

				// Switching to local DNS starts by pointing the registrar's NS records at the
				// package's name servers.
				GetService(domain.PackageId, o => o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, nameServers.Select(o1 => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o1 }).ToArray()));

				if (copyNsRecords)
				{
					try
					{
						var dnsServerProxy = ServiceProviderHelper.Setup(new DNSServerProxy(), _apiEnvironmentHelper, _serverController.Value, _packageController.Value.GetPackageItem(domain.ZoneItemId).ServiceId);
						var records = GetService(domain.PackageId, o => o.GetDnsRecords(shopperId, domain.DomainName))
							.Where(o => o.RecordType != DnsRecordType.NS)
							.ToArray();
						// Local non-NS records are replaced by the registrar's non-NS records,
						// without SOA, so the zone keeps its own NS and SOA.
						dnsServerProxy.DeleteZoneRecords(domain.ZoneName, dnsServerProxy.GetZoneRecords(domain.ZoneName).Where(o => o.RecordType != DnsRecordType.NS).ToArray());
						dnsServerProxy.AddZoneRecords(domain.ZoneName, records.Where(o => o.RecordType != DnsRecordType.SOA).ToArray());
					}
					catch
					{
						// If the copy fails, the registrar's NS records are set back to the
						// registrar defaults before rethrowing. SetLocalDns then turns the hosting
						// DNS switch back as well.
						var records = GetService(domain.PackageId, o1 => o1.GetDefaultNameServers()).Select(o => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o }).ToArray();
						GetService(domain.PackageId, o => o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, records));
						throw;
					}
				}
			}
			else
			{
				var nameServers = GetService(domain.PackageId, o => o.GetDefaultNameServers());
				var nsRecords = nameServers.Select(o => new DnsRecord { RecordType = DnsRecordType.NS, RecordName = "@", RecordData = o }).ToArray();
				if (copyNsRecords)
				{
					// localRecords was read by SetLocalDns before the switch. Its non-NS records
					// plus the default NS records replace the whole set at the registrar.
					var records = localRecords.Where(o => o.RecordType != DnsRecordType.NS)
						.Union(nsRecords)
						.ToArray();

					GetService(domain.PackageId, o => o.UpdateAllDnsRecords(shopperId, domain.DomainName, records));
				}
				else
					GetService(domain.PackageId, o => o.UpdateDnsRecordsByType(shopperId, domain.DomainName, DnsRecordType.NS, nsRecords));
			}
		}

		private void UpdateRecords(int packageId, string shopperId, string domainName, DnsRecordType type, string name, List<DnsRecord> items)
		{
			// Sends only the records that match both type and name, so the registrar replaces that
			// one group.
			GetService(packageId, o => o.UpdateDnsRecords(shopperId, domainName, type, name, items.Where(o1 => o1.RecordType == type && o1.RecordName == name).ToArray()));
		}

		private Contact GetContactByPackageId(int packageId)
		{
			var userinfo = _userController.Value.GetUserInternally(_packageController.Value.GetPackage(packageId).UserId);
			return new Contact
			{
				Address1 = userinfo.Address,
				Address2 = null,
				City = userinfo.City,
				Country = userinfo.Country,
				Email = userinfo.Email,
				Fax = Contact.ParsePhoneNumber(userinfo.Fax),
				FirstName = userinfo.FirstName,
				LastName = userinfo.LastName,
				JobTitle = null,
				MiddleName = null,
				Org = userinfo.CompanyName,
				Phone = Contact.ParsePhoneNumber(userinfo.PrimaryPhone),
				State = userinfo.State,
				Zip = userinfo.Zip
			};
		}

		private TopLevelDomainPriceCache GetTopLevelDomainsPriceCached(int packageId)
		{
			var cache = MemoryCache.Default;
			// The key is per package. An entry lives until 60 seconds pass with no read, because
			// the expiration is sliding.
			var key = $"DomainRegistrar_Suggest_{packageId}";

			var item = cache.Get(key) as TopLevelDomainPriceCache;
			if (item == null)
			{
				lock (_getTopLevelDomainsPriceLockObject)
				{
					// Read again inside the lock, so only one caller in this instance builds the
					// entry after a miss.
					item = cache.Get(key) as TopLevelDomainPriceCache;

					if (item == null)
					{
						var shopperId = _domainRegistrarDataProvider.GetShopperId(packageId);
						var domains = GetEcProductTopLevelDomains(packageId, null);
						var package = _packageController.Value.GetPackage(packageId);
						var user = _userController.Value.GetUser(package.UserId);
						item = new TopLevelDomainPriceCache
						{
							ShopperId = shopperId,
							Country = user.Country,
							City = user.City,
							Tlds = domains.ToDictionary(o => o.Name, o => _ecommerceController.Value.GetProductPrices(o.ProductId ?? GetEcProductId(packageId, o.Flag), false)
							  .FirstOrDefault(price => ((price.IntervalUnit == PriceIntervalUnit.Year && price.Interval == 1) || (price.IntervalUnit == PriceIntervalUnit.Month && price.Interval == 12) || (price.IntervalUnit == PriceIntervalUnit.Day && price.Interval == 365) || (price.IntervalUnit == PriceIntervalUnit.Day && price.Interval == 366)))?.Price)
						};
						// AddOrGetExisting does not overwrite an entry that appeared in the
						// meantime. This method still returns the item it built.
						cache.AddOrGetExisting(key, item, new CacheItemPolicy() { SlidingExpiration = TimeSpan.FromSeconds(60) });
					}
				}
			}

			return item;
		}

		private DomainRegistrarEnv GetEnvByPackageId(int packageId)
		{
			// Test mode applies only when the stored setting equals bool.TrueString, "True". Any
			// other value, or none, selects production.
			var isTestModeEnabled = _domainRegistrarDataProvider.GetUserSettingsValueByPackageId(packageId,
				UserSettings.EC_CREDIT_LIMIT_POLICY,
				UserSettings.EC_CREDIT_LIMIT_POLICY_DomainRegistrarInTestMode) == bool.TrueString;

			return isTestModeEnabled ? DomainRegistrarEnv.Test : DomainRegistrarEnv.Prod;
		}

		private void GetService(int packageId, Action<IDomainRegistrar> act)
		{
			// The Action overloads wrap the call in a Func that returns null, so every registrar
			// call goes through the same generic path.
			GetService(packageId, o => { act(o); return (object)null; });
		}

		private void GetService(DomainRegistrarEnv env, int packageId, Action<IDomainRegistrar> act)
		{
			GetService(env, packageId, o => { act(o); return (object)null; });
		}

		private T GetService<T>(int packageId, Func<IDomainRegistrar, T> func)
		{
			return GetService(GetEnvByPackageId(packageId), packageId, func);
		}

		private T GetService<T>(DomainRegistrarEnv env, int packageId, Func<IDomainRegistrar, T> func)
		{
			// A new registrar client is built for every call and is not reused. It is given the
			// user and package controllers and the package id.
			var service = new Godaddy(env, _userController.Value, _packageController.Value, packageId);
			return func(service);
		}

		#endregion

		/// <summary>
		/// One cache entry per package. Tlds maps a TLD name to its one-year price, or null if the
		/// product has none. It is read by GetDomainPrice and Suggest.
		/// </summary>
		public class TopLevelDomainPriceCache
		{
			public string Country { get; set; }
			public string City { get; set; }
			public string ShopperId { get; set; }
			public Dictionary<string, decimal?> Tlds { get; set; }
		}
	}
}
