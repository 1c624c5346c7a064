/*
 * Keeps the server's license XML in the LicenseSettings system settings and turns it into a
 * hosting plan for the administrator's package. SetLicense and RefreshLicense run the stored XML
 * through signature and expiry checks and build a plan whose quotas follow the result. That plan
 * is added when the package has none, or written over the existing one when its quotas differ.
 * Other methods call the license server over HTTP to request free or premium licenses, update a
 * license or fetch existing data, logging progress through the task manager. Each dependency is a
 * Lazy, so none is created until a method first reads its Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using TalleRex.Core.Common;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer {
	public class LicensingHelper : ILicensingHelper {
		private readonly Lazy<SecurityContext> _securityContext;
		private readonly Lazy<ISystemController> _systemController;
		private readonly Lazy<IPackageController> _packageController;
		private readonly Lazy<ITaskManager> _taskManager;
		private readonly Lazy<IDataProvider> _dataProvider;
		private readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

		public const string LICENSE_SERVER_URL = "https://licensing.example:443";
		/// <summary>
		/// Public key in RSAKeyValue XML form, passed to VerifySign on every signature check.
		/// </summary>
		public const string LICENSE_PUBLIC_KEY = "<RSAKeyValue><Modulus>t/A2G1Vbso4nwOhWHXoW4Y3JFcC3z2jqLDtyOlyqdTwviz+4+60kCTVVOkA8Wu7LvHym1xczPqvniZSuPXoBcl8f6erKeh18sFt7GCSF3oGLhoXtypLNLtKKc+2NDSdM6V1WSlYjRlyQ5+pOEbqFkrr8N6aMrb3jN6WzfQuKOTM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		/// <summary>
		/// The plan built from a license is owned by this user and attached to this package.
		/// </summary>
		public const int SERVER_ADMIN_USER_ID = 1;
		public const int SERVER_ADMIN_PACKAGE_ID = 1;
		public const string LICENSE_PLAN_NAME = "License Plan";

		private const string LICENSE_CACHE_KEY = "LicenseNotChangedCache";
		private const int LICENSE_CACHE_TIMEOUT = 5;

		//lazy
		public LicensingHelper(Lazy<SecurityContext> securityContext, Lazy<ISystemController> systemController, Lazy<IPackageController> packageController, Lazy<ITaskManager> taskManager, Lazy<IDataProvider> dataProvider) {
			_systemController = systemController;
			_securityContext = securityContext;
			_packageController = packageController;
			_taskManager = taskManager;
			_dataProvider = dataProvider;
		}

		/// <summary>
		/// Returns null when the LicenseSettings group comes back null; otherwise whatever the
		/// CurrentLicense entry holds.
		/// </summary>
		public string GetCurrentLicense() {
			var licenseSettings = _systemController.Value.GetSystemSettingsInternal("LicenseSettings", true);
			if(licenseSettings == null) {
				return null;
			}
			return licenseSettings["CurrentLicense"];
		}

		public int SetLicense(string licenseXml) {
			ClearLicenseCache();
			var licenseSettings = _systemController.Value.GetSystemSettingsInternal("LicenseSettings", true);
			// The XML is saved before any check, so a license with a bad signature or that fails
			// CheckLicense is still stored; the refresh below then builds an empty or capped plan
			// from it.
			licenseSettings["CurrentLicense"] = licenseXml;
			// The value returned is the settings save result; the plan refresh reports nothing
			// back.
			int result = _systemController.Value.SetSystemSettings("LicenseSettings", licenseSettings);
			RefreshLicenseHostingPlan(CreateHostingPlanForLicense(licenseXml));
			return result;
		}

		public LicenseCommonSettings GetLicenseCommonSettings() {
			var licenseSettings = _systemController.Value.GetSystemSettingsInternal("LicenseSettings", true);
			if(licenseSettings == null) {
				return null;
			}

			return new LicenseCommonSettings {
				AutoRenew = Utils.ParseBool(licenseSettings["LicenseAutoRenew"], true)
			};
		}

		public int SetLicenseCommonSettings(LicenseCommonSettings commonSettings) {
			ClearLicenseCache();
			var licenseSettings = _systemController.Value.GetSystemSettingsInternal("LicenseSettings", true);
			// Stored as the bool's string form, True or False.
			licenseSettings["LicenseAutoRenew"] = commonSettings.AutoRenew.ToString();
			return _systemController.Value.SetSystemSettings("LicenseSettings", licenseSettings);
		}

		private void ClearLicenseCache() {
		}

		/// <summary>
		/// An empty string stands for both a non-success status and any exception.
		/// </summary>
		public string GetExisted(string sid, ProxySettings proxySettings) {
			try {
				using(var client = new HttpClient(GetHttpClientHandler(proxySettings))) {
					// The sid string itself is serialized as the JSON request body.
					var response = client.PostData(LICENSE_SERVER_URL, "api/getexisted", sid);
					if(!response.IsSuccessStatusCode) {
						return "";
					}
					return response.GetResult<string>();
				}
			} catch(Exception) {
				return "";
			}
		}

		public string GetBillingUrl(string sid) {
			_taskManager.Value.StartTask("SYSTEM", "REQUEST_GET_EXISTED");
			using(var wc = new WebClient()) {
				try {
					// Trim removes double quotes at either end of the downloaded text, such as
					// those around a JSON string.
					var url = wc.DownloadString(LICENSE_SERVER_URL + "/api/billingurl/" + sid).Trim('\"');
					return url;
				} catch(Exception ex) {
					// On failure a separate error task is started, logged and completed, and an
					// empty string is returned.
					_taskManager.Value.StartTask("SYSTEM", "GET_BILLING_URL_ERROR");
					_taskManager.Value.Write(LICENSE_SERVER_URL);
					_taskManager.Value.WriteError(ex);
					_taskManager.Value.CompleteTask();
					return "";
				}

			}
		}

		public void RefreshLicense() {
			// A negative CheckAccount result for NotDemo returns early and leaves the plan
			// untouched.
			if(_securityContext.Value.CheckAccount(DemandAccount.NotDemo) < 0) {
				return;
			}
			var licenseXml = GetCurrentLicense();
			RefreshLicenseHostingPlan(CreateHostingPlanForLicense(licenseXml));
		}

		/// <summary>
		/// A bad signature gives a plan with no quotas; a valid signature on a license that fails
		/// CheckLicense gives license quotas mostly capped at 1 by GetHostingPlanQuotaValue; a
		/// passing license gives its own quota values.
		/// </summary>
		private HostingPlanInfo CreateHostingPlanForLicense(string licenseXml) {
			if(TalleRex.CoreEnterpriseServer.LicenseManager.VerifySign(licenseXml, LICENSE_PUBLIC_KEY) < 0) {
				return CreateEmptyHostingPlan();
			}
			if(TalleRex.CoreEnterpriseServer.LicenseManager.CheckLicense(licenseXml) < 0) {
				return CreateExpiredHostingPlan(licenseXml);
			}
			return CreateLicenseHostingPlan(licenseXml);
		}

		/// <summary>
		/// Returns VerifySign's negative code when the signature fails, otherwise CheckLicense's
		/// result; any exception is logged as a CHECK_LICENSE_ERROR task and becomes -1.
		/// </summary>
		public int VerifyLicense(string licenseXml) {
			try {
				int result = TalleRex.CoreEnterpriseServer.LicenseManager.VerifySign(licenseXml, LICENSE_PUBLIC_KEY);
				if(result < 0) {
					return result;
				}

				return TalleRex.CoreEnterpriseServer.LicenseManager.CheckLicense(licenseXml);
			} catch(Exception ex) {
				_taskManager.Value.StartTask("SYSTEM", "CHECK_LICENSE_ERROR");
				_taskManager.Value.Write(LICENSE_SERVER_URL);
				_taskManager.Value.WriteError(ex);
				_taskManager.Value.CompleteTask();
				return -1;
			}
		}

		/// <summary>
		/// A non-success status is thrown as an exception so the catch block logs it like any other
		/// failure; either way the task is completed once, and errors are rethrown to the caller.
		/// </summary>
		public string RequestFreeLicense(LicenseFile license, ProxySettings proxySettings) {
			_taskManager.Value.StartTask("SYSTEM", "REQUEST_FREE_LICENSE");
			try {
				using(var client = new HttpClient(GetHttpClientHandler(proxySettings))) {
					// This writes the SID into the caller's LicenseFile object.
					license.ComputerSID = LicenseManager.GetComputerSid();
					LogExtension.WriteObject(license, _taskManager);
					var response = client.PostData(LICENSE_SERVER_URL, "api/getfree", license);
					if(!response.IsSuccessStatusCode) {
						throw new Exception(response.ReasonPhrase);
					}
					var result = response.GetResult<string>();
					_taskManager.Value.CompleteTask();
					return result;
				}
			} catch(Exception ex) {
				_taskManager.Value.Write(LICENSE_SERVER_URL);
				_taskManager.Value.WriteError(ex);
				_taskManager.Value.CompleteTask();
				throw;
			}
		}

		/// <summary>
		/// Same flow as RequestFreeLicense, posting to api/getpremium.
		/// </summary>
		public string RequestPremiumLicense(LicenseFile license, ProxySettings proxySettings) {
			_taskManager.Value.StartTask("SYSTEM", "REQUEST_PREMIUM_LICENSE");
			try {
				using(var client = new HttpClient(GetHttpClientHandler(proxySettings))) {
					license.ComputerSID = LicenseManager.GetComputerSid();
					LogExtension.WriteObject(license, _taskManager);
					var response = client.PostData(LICENSE_SERVER_URL, "api/getpremium", license);
					if(!response.IsSuccessStatusCode) {
						throw new Exception(response.ReasonPhrase);
					}
					var result = response.GetResult<string>();
					_taskManager.Value.CompleteTask();
					return result;
				}
			} catch(Exception ex) {
				_taskManager.Value.Write(LICENSE_SERVER_URL);
				_taskManager.Value.WriteError(ex);
				_taskManager.Value.CompleteTask();
				throw;
			}
		}

		/// <summary>
		/// Same flow as RequestFreeLicense, but the license XML is posted as a JSON string with no
		/// SID added.
		/// </summary>
		public string UpdateLicense(string licenseXml, ProxySettings proxySettings) {
			_taskManager.Value.StartTask("SYSTEM", "UPDATE_LICENSE");
			try {
				using(var client = new HttpClient(GetHttpClientHandler(proxySettings))) {
					LogExtension.WriteObject(licenseXml, _taskManager);
					var response = client.PostData(LICENSE_SERVER_URL, "api/update", licenseXml);
					if(!response.IsSuccessStatusCode) {
						throw new Exception(response.ReasonPhrase);
					}
					var result = response.GetResult<string>();
					_taskManager.Value.CompleteTask();
					return result;
				}
			} catch(Exception ex) {
				_taskManager.Value.Write(LICENSE_SERVER_URL);
				_taskManager.Value.WriteError(ex);
				_taskManager.Value.CompleteTask();
				throw;
			}
		}

		/// <summary>
		/// proxySettings must not be null, since both properties read from it; the handler is
		/// disposed together with the HttpClient built on it.
		/// </summary>
		private HttpClientHandler GetHttpClientHandler(ProxySettings proxySettings) {
			return new HttpClientHandler {
				Proxy = proxySettings.GetWebProxy(),
				UseProxy = proxySettings.Enabled
			};
		}

		/// <summary>
		/// Reusing the package's plan id updates the plan in place rather than adding a second one;
		/// with no plan yet, the new plan is added and its id stored on the package. The package is
		/// saved only when a plan was added or quotas changed.
		/// </summary>
		private void RefreshLicenseHostingPlan(HostingPlanInfo hostingPlan) {
			var serverPackage = _packageController.Value.GetPackage(SERVER_ADMIN_PACKAGE_ID);
			bool packageChanged = false;
			if(serverPackage.PlanId > 0) {
				hostingPlan.PlanId = serverPackage.PlanId;
				var currentLicenseQuotas = _dataProvider.Value.GetHostingPlanQuotasInfo(serverPackage.PlanId);
				if(!CompareQuotas(hostingPlan.Quotas, currentLicenseQuotas)) {
					packageChanged = true;
					_packageController.Value.UpdateHostingPlan(hostingPlan);
				}
			} else {
				packageChanged = true;
				serverPackage.PlanId = _packageController.Value.AddHostingPlan(hostingPlan);
			}
			if(packageChanged) {
				_packageController.Value.UpdatePackage(serverPackage, false);
			}
		}

		/// <summary>
		/// Pairs quotas by QuotaId and reports equal only when the pair count matches both list
		/// lengths and every pair's values match. Example: license {1:5, 2:-1} against stored {1:5,
		/// 2:-1} gives 2 pairs, both lengths 2, values equal, so true; stored {1:5, 2:-1, 3:0}
		/// gives 2 pairs against a length of 3, so false.
		/// </summary>
		private bool CompareQuotas(HostingPlanQuotaInfo[] licenseQuotas, List<HostingPlanQuotaInfo> currentLicensesQuotas) {
			var items = licenseQuotas.Join(currentLicensesQuotas, info => info.QuotaId, info => info.QuotaId, (info1, info2) => new { QuotaId = info1.QuotaId, Value1 = info1.QuotaValue, Value2 = info2.QuotaValue }).ToList();
			if(items.Count == licenseQuotas.Length && items.Count == currentLicensesQuotas.Count) {
				return items.All(arg => arg.Value1 == arg.Value2);
			}
			return false;
		}

		private HostingPlanInfo CreateLicenseHostingPlan(string licenseXml) {
			return CreateHostingPlan(licenseXml);
		}

		private HostingPlanInfo CreateExpiredHostingPlan(string licenseXml) {
			return CreateHostingPlan(licenseXml, false);
		}

		private HostingPlanInfo CreateEmptyHostingPlan() {
			return CreateHostingPlan();
		}

		/// <summary>
		/// With no XML the plan keeps its empty quota array; otherwise it gets one entry for every
		/// quota the system defines, not only those named in the license.
		/// </summary>
		private HostingPlanInfo CreateHostingPlan(string licenseXml = null, bool isLicenseValid = true) {
			var hostingPlan = new HostingPlanInfo() {
				UserId = SERVER_ADMIN_USER_ID,
				PackageId = SERVER_ADMIN_PACKAGE_ID,
				PlanName = LICENSE_PLAN_NAME,
				PlanDescription = LICENSE_PLAN_NAME,
				Available = true,
				ServerId = 0,
				SetupPrice = 0,
				RecurringPrice = 0,
				RecurrenceLength = 0,
				RecurrenceUnit = 0,
				IsAddon = false,
				Groups = new HostingPlanGroupInfo[] { },
				Quotas = new HostingPlanQuotaInfo[] { }
			};

			if(licenseXml != null) {
				var hostingPlanQuotaInfos = new List<HostingPlanQuotaInfo>();
				var licenseQuotas = LicenseManager.GetLicenseFromString(licenseXml).Quotas;
				foreach(var quota in _systemController.Value.GetQuotas()) {
					var licenceQuota = licenseQuotas.FirstOrDefault(q => LicenseManager.IsQuotasEquals(q, quota.QuotaId, quota.QuotaName, quota.GroupId));
					// A system quota missing from the license gets GetUnlimited's value even when
					// the license has failed CheckLicense.
					var quotaValue = licenceQuota == null ? GetUnlimited(quota.QuotaTypeId) : GetHostingPlanQuotaValue(licenceQuota.QuotaValue, isLicenseValid);
					// Service-level quota groups are forced to -1 whatever the license says.
					if(LicenseManager.IsServiceLevelQuota(quota.GroupId)) {
						quotaValue = -1;
					}
					hostingPlanQuotaInfos.Add(new HostingPlanQuotaInfo {
						QuotaId = quota.QuotaId,
						QuotaValue = quotaValue
					});
				}
				hostingPlan.Quotas = hostingPlanQuotaInfos.ToArray();
			}
			return hostingPlan;
		}

		private int GetUnlimited(int quotaTypeId) {
			// Quota type 1 yields 1; every other type yields -1.
			return (quotaTypeId == 1 ? 1 : -1);
		}

		private int GetHostingPlanQuotaValue(int quotaValue, bool isLicenseValid) {
			if(isLicenseValid) {
				return quotaValue;
			}
			// For a license that failed CheckLicense, -1 becomes 1 and other values are capped at
			// 1: 5 becomes 1, 1 stays 1, 0 stays 0.
			return quotaValue == -1 ? 1 : Math.Min(quotaValue, 1);
		}
	}
}
