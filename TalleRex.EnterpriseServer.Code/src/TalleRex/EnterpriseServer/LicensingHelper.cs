/*
 * Keeps the server's license in the "LicenseSettings" system settings and copies it into the
 * hosting plan of package 1, whose quotas come from the license. SetLicense and RefreshLicense
 * verify the signature and, in RefreshLicense, also check the license itself, then build a full,
 * capped or empty plan and write it only when its quotas differ from the stored plan. A boolean
 * cache flag lets RefreshLicense skip this work for five minutes, and the setters clear that flag.
 * The other methods post to the license server through HttpClientHelper and log failures through
 * TaskManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net;
using System.Net.Http;
using Ionic.Zip;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers.Common;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    internal static class LicensingHelper
    {
        public const string LICENSE_SERVER_URL = "https://license-server.example:443";
        public const string LICENSE_PUBLIC_KEY = "<RSAKeyValue><Modulus>t/A2G1Vbso4nwOhWHXoW4Y3JFcC3z2jqLDtyOlyqdTwviz+4+60kCTVVOkA8Wu7LvHym1xczPqvniZSuPXoBcl8f6erKeh18sFt7GCSF3oGLhoXtypLNLtKKc+2NDSdM6V1WSlYjRlyQ5+pOEbqFkrr8N6aMrb3jN6WzfQuKOTM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        public const int SERVER_ADMIN_USER_ID = 1;
        public const int SERVER_ADMIN_PACKAGE_ID = 1;
        public const string LICENSE_PLAN_NAME = "License Plan";

        private const string LICENSE_CACHE_KEY = "LicenseNotChangedCache";
        private const int LICENSE_CACHE_TIMEOUT = 5; // 5 min
        /// <summary>
        /// Passed as the sliding expiration, so the flag expires only at its absolute time and
        /// reading it does not extend its life.
        /// </summary>
        private static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        public static string GetCurrentLicense()
        {
            // A missing settings object gives null instead of an exception; otherwise the stored
            // CurrentLicense value is returned.
            var currentLicense = SystemController.GetSystemSettingsInternal("LicenseSettings", true);
            return currentLicense == null ? null : currentLicense["CurrentLicense"];
        }

        public static int SetLicense(string licenseXml)
        {
            // Dropping the cache flag first makes the next RefreshLicense rebuild the plan instead
            // of relying on the last five-minute result.
            ClearLicenseCache();

            var settings = SystemController.GetSystemSettingsInternal("LicenseSettings", true);
            settings["CurrentLicense"] = licenseXml;

            var setSystemSettings = SystemController.SetSystemSettings("LicenseSettings", settings);
            // The plan is rebuilt from the new XML whatever the save returned. A negative
            // VerifySign gives the empty plan with no quotas; otherwise the quotas follow the
            // license unchanged, and CheckLicense is not consulted here.
            var licensePlan = LicenseManager.VerifySign(licenseXml, LICENSE_PUBLIC_KEY) < 0
                ? CreateEmptyHostingPlan()
                : CreateLicenseHostingPlan(licenseXml);
            RefreshLicenseHostingPlan(licensePlan);
            // The caller gets the result of the settings save, not any outcome of the plan
            // refresh.
            return setSystemSettings;
        }

        public static LicenseCommonSettings GetLicenseCommonSettings()
        {
            var settings = SystemController.GetSystemSettingsInternal("LicenseSettings", true);
            if (settings == null)
            {
                return null;
            }

            // The stored LicenseAutoRenew string is parsed by Utils.ParseBool, with true passed as
            // its second argument.
            return new LicenseCommonSettings { AutoRenew = Utils.ParseBool(settings["LicenseAutoRenew"], true)};
        }

        public static int SetLicenseCommonSettings(LicenseCommonSettings commonSettings)
        {
            ClearLicenseCache();

            var settings = SystemController.GetSystemSettingsInternal("LicenseSettings", true);
            // Stored as bool.ToString(), which gives "True" or "False", and
            // GetLicenseCommonSettings parses it back.
            settings["LicenseAutoRenew"] = commonSettings.AutoRenew.ToString();

            return SystemController.SetSystemSettings("LicenseSettings", settings);
        }

        private static void ClearLicenseCache()
        {
            // The flag is stored as a boxed bool, so the nullable cast gives null when the key is
            // absent. It is removed only when it is present and true.
            var isLicenseInCacheExists = (bool?)HttpContext.Current.Cache[LICENSE_CACHE_KEY];
            if (isLicenseInCacheExists != null && isLicenseInCacheExists.Value)
            {
                HttpContext.Current.Cache.Remove(LICENSE_CACHE_KEY);
            }
        }

        public static string GetExisted(string sid, ProxySettings proxySettings)
        {
            try
            {
                using (var client = new HttpClient(GetHttpClientHandler(proxySettings)))
                {
                    // The sid string itself is the JSON body. A non-success status and a thrown
                    // exception both map to an empty string.
                    var result = client.PostData(LICENSE_SERVER_URL, "api/getexisted", sid);
                    if (!result.IsSuccessStatusCode)
                    {
                        return "";
                    }

                    var statusResult = result.GetResult<string>();
                    return statusResult;
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string GetBillingUrl(string sid)
        {
            TaskManager.StartTask("SYSTEM", "REQUEST_GET_EXISTED");
            using (var client = new WebClient())
            {
                try
                {
                    var billingUrl = client.DownloadString($"{LICENSE_SERVER_URL}/api/billingurl/{sid}");
                    // The reply can arrive as a quoted string, so leading and trailing double
                    // quotes are trimmed and only the bare text is returned.
                    return billingUrl.Trim(new char[] { '\"' });
                }
                catch (Exception ex)
                {
                    TaskManager.StartTask("SYSTEM", "GET_BILLING_URL_ERROR");
                    TaskManager.Write(LICENSE_SERVER_URL);
                    TaskManager.WriteError(ex);
                    TaskManager.CompleteTask();
                    // Errors are logged under their own task and turned into an empty string
                    // rather than rethrown.
                    return "";
                }
            }
        }

        public static void RefreshLicense()
        {
            try
            {
                // Null-conditional access lets this run outside a request. A true flag means a
                // refresh finished within the last five minutes, so the work is skipped. Cache
                // errors are swallowed and lead to a full refresh.
                var isLicenseInCacheExists = (bool?)HttpContext.Current?.Cache?[LICENSE_CACHE_KEY];
                if (isLicenseInCacheExists != null && isLicenseInCacheExists.Value)
                {
                    return;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // A negative result from the NotDemo account check ends the method before any plan
            // change and without setting the cache flag.
            if (SecurityContext.CheckAccount(DemandAccount.NotDemo) < 0)
            {
                return;
            }

            var license = GetCurrentLicense();

            HostingPlanInfo licensePlan;
            // There are three outcomes. A bad signature gives the empty plan. A good signature
            // with a negative CheckLicense gives the expired plan with its values capped.
            // Otherwise the license's own values are used.
            if (LicenseManager.VerifySign(license, LICENSE_PUBLIC_KEY) < 0)
            {
                licensePlan = CreateEmptyHostingPlan();
                RefreshLicenseHostingPlan(licensePlan);
            }
            else
            {
                var checkLicenseResult = LicenseManager.CheckLicense(license);
                licensePlan = checkLicenseResult < 0
                    ? CreateExpiredHostingPlan(license)
                    : CreateLicenseHostingPlan(license);
                RefreshLicenseHostingPlan(licensePlan);
            }

            try
            {
                // Set only after the plan refresh succeeds, expiring five minutes ahead. If the
                // refresh throws, no flag is set and the next call tries again.
                HttpContext.Current?.Cache?.Insert(LICENSE_CACHE_KEY, true, null,
                    DateTime.Now.AddMinutes(LICENSE_CACHE_TIMEOUT), NoSlidingExpiration);
            }
            catch (Exception)
            {
                // ignored 
            }
        }

        public static int VerifyLicense(string licenseXml)
        {
            try
            {
                var verifySignResult = LicenseManager.VerifySign(licenseXml, LICENSE_PUBLIC_KEY);
                // A negative signature code is returned as it is, so CheckLicense runs only on XML
                // that passed VerifySign. Any exception becomes -1.
                return verifySignResult < 0 ? verifySignResult : LicenseManager.CheckLicense(licenseXml);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("SYSTEM", "CHECK_LICENSE_ERROR");
                TaskManager.Write(LICENSE_SERVER_URL);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                return -1;
            }
        }

        public static string RequestFreeLicense(LicenseFile license, ProxySettings proxySettings)
        {
            TaskManager.StartTask("SYSTEM", "REQUEST_FREE_LICENSE");

            try
            {
                using (var client = new HttpClient(GetHttpClientHandler(proxySettings)))
                {
                    // The computer SID is filled in before WriteObject and the POST, so the
                    // request body carries it.
                    license.ComputerSID = LicenseManager.GetComputerSid();
                    license.WriteObject();

                    var result = client.PostData(LICENSE_SERVER_URL, "api/getfree", license);
                    if (!result.IsSuccessStatusCode)
                    {
                        // A non-success status is raised with its reason phrase, so the catch
                        // below logs it and completes the task before rethrowing.
                        throw new Exception(result.ReasonPhrase);
                    }

                    // The body is read as a JSON string and returned without any verification
                    // here.
                    var decodedLicense = result.GetResult<string>();

                    TaskManager.CompleteTask();

                    return decodedLicense;
                }
            }
            catch (Exception ex)
            {
                TaskManager.Write(LICENSE_SERVER_URL);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        public static string RequestPremiumLicense(LicenseFile license, ProxySettings proxySettings)
        {
            // Follows the same flow as RequestFreeLicense, but posts to api/getpremium under its
            // own task name.
            TaskManager.StartTask("SYSTEM", "REQUEST_PREMIUM_LICENSE");

            try
            {
                using (var client = new HttpClient(GetHttpClientHandler(proxySettings)))
                {
                    license.ComputerSID = LicenseManager.GetComputerSid();
                    license.WriteObject();

                    var result = client.PostData(LICENSE_SERVER_URL, "api/getpremium", license);
                    if (!result.IsSuccessStatusCode)
                    {
                        throw new Exception(result.ReasonPhrase);
                    }

                    var decodedLicense = result.GetResult<string>();

                    TaskManager.CompleteTask();

                    return decodedLicense;
                }
            }
            catch (Exception ex)
            {
                TaskManager.Write(LICENSE_SERVER_URL);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        public static string UpdateLicense(string licenseXml, ProxySettings proxySettings)
        {
            TaskManager.StartTask("SYSTEM", "UPDATE_LICENSE");

            try
            {
                using (var client = new HttpClient(GetHttpClientHandler(proxySettings)))
                {
                    licenseXml.WriteObject();

                    // The existing license XML string is the whole request body, and the server's
                    // reply string is returned to the caller.
                    var result = client.PostData(LICENSE_SERVER_URL, "api/update", licenseXml);
                    if (!result.IsSuccessStatusCode)
                    {
                        throw new Exception(result.ReasonPhrase);
                    }

                    var decodedLicense = result.GetResult<string>();

                    TaskManager.CompleteTask();

                    return decodedLicense;
                }
            }
            catch (Exception ex)
            {
                TaskManager.Write(LICENSE_SERVER_URL);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        private static HttpClientHandler GetHttpClientHandler(ProxySettings proxySettings)
        {
            // UseProxy follows Enabled, so the proxy from GetWebProxy is used only when proxies
            // are enabled.
            return new HttpClientHandler { Proxy = proxySettings.GetWebProxy(), UseProxy = proxySettings.Enabled };
        }

        private static void RefreshLicenseHostingPlan(HostingPlanInfo hostingPlan)
        {
            // Package 1 matches SERVER_ADMIN_PACKAGE_ID. A positive PlanId leads to updating the
            // existing plan; otherwise a new plan is added.
            var package = PackageController.GetPackage(1);
            var needPackageUpdate = false;

            if (package.PlanId > 0)
            {
                // The new plan takes the package's existing PlanId, so UpdateHostingPlan
                // overwrites that plan instead of creating another.
                hostingPlan.PlanId = package.PlanId;
                var currentLicensesQuotas = DataProvider.GetHostingPlanQuotasInfo(package.PlanId);

                // The plan is written only when its quotas differ, so repeated refreshes do not
                // rewrite unchanged data.
                var needQuotaUpdate = !CompareQuotas(hostingPlan.Quotas, currentLicensesQuotas);
                if (needQuotaUpdate)
                {
                    needPackageUpdate = true;
                    PackageController.UpdateHostingPlan(hostingPlan);
                }
            }
            else
            {
                // With no plan yet, the id of the newly added plan is stored on the package, and
                // the package is saved below to keep that link.
                needPackageUpdate = true;
                package.PlanId = PackageController.AddHostingPlan(hostingPlan);
            }

            if (needPackageUpdate)
            {
                // The package is saved only when its plan was added or changed.
                PackageController.UpdatePackage(package, false);
            }
        }

        private static bool CompareQuotas(HostingPlanQuotaInfo[] licenseQuotas, List<HostingPlanQuotaInfo> currentLicensesQuotas)
        {
            // This is an inner join on QuotaId, so ids present on only one side drop out. For
            // example, with 3 license quotas and 3 stored quotas where one id differs, only 2 rows
            // join and the result is false.
            var result = licenseQuotas.Join(currentLicensesQuotas, (HostingPlanQuotaInfo info) => info.QuotaId, 
                (HostingPlanQuotaInfo info) => info.QuotaId, (info1, info2) => new li<int, int, int>(info1.QuotaId, info1.QuotaValue, info2.QuotaValue))
                .ToList();

            // The sets are equal only when both sides' counts match the joined count and every
            // joined pair has equal first and second values. Duplicate ids on either side change
            // the joined count.
            return result.Count == licenseQuotas.Length && result.Count == currentLicensesQuotas.Count && result.All(arg => arg.Value1 == arg.Value2);
        }

        private static HostingPlanInfo CreateLicenseHostingPlan(string licenseXml)
        {
            return CreateHostingPlan(licenseXml, true);
        }

        private static HostingPlanInfo CreateExpiredHostingPlan(string licenseXml)
        {
            return CreateHostingPlan(licenseXml, false);
        }

        private static HostingPlanInfo CreateEmptyHostingPlan()
        {
            return CreateHostingPlan();
        }

        private static HostingPlanInfo CreateHostingPlan(string licenseXml = null, bool isLicenseValid = true)
        {
            // The defaults give a zero-price, non-addon plan for user 1 and package 1 with no
            // groups. Without XML the quota array stays empty.
            var licensePlan = new HostingPlanInfo()
            {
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

            if (licenseXml != null)
            {
                var quotaInfos = new List<HostingPlanQuotaInfo>();

                // Every system quota gets an entry, not only those in the license. License quotas
                // are matched through IsQuotasEquals on id, name and group.
                var licenseQuotas = LicenseManager.GetLicenseFromString(licenseXml).Quotas;
                foreach (var quota in SystemController.GetQuotas())
                {
                    var licenseQuota = licenseQuotas.FirstOrDefault(q => LicenseManager.IsQuotasEquals(q, quota.QuotaId, quota.QuotaName, quota.GroupId));

                    // Quotas absent from the license fall back to GetUnlimited. Present ones pass
                    // through unchanged, or are capped when isLicenseValid is false.
                    var quotaValue = licenseQuota == null ? GetUnlimited(quota.QuotaTypeId) : GetHostingPlanQuotaValue(licenseQuota.QuotaValue, isLicenseValid);

                    // Quotas in a service-level group are forced to -1, overriding both of the
                    // previous rules.
                    if (LicenseManager.IsServiceLevelQuota(quota.GroupId))
                    {
                        quotaValue = -1;
                    }

                    quotaInfos.Add(new HostingPlanQuotaInfo { QuotaId = quota.QuotaId, QuotaValue = quotaValue });
                }

                licensePlan.Quotas = quotaInfos.ToArray();
            }

            return licensePlan;
        }

        private static int GetUnlimited(int quotaTypeId)
        {
            // Type 1 gets 1, and every other type gets -1.
            return quotaTypeId == 1 ? 1 : -1;
        }

        private static int GetHostingPlanQuotaValue(int quotaValue, bool isLicenseValid)
        {
            if (isLicenseValid)
            {
                return quotaValue;
            }

            // For an expired license, -1 becomes 1 and other values are capped at 1. For example,
            // 50 gives 1, 0 gives 0 and 1 stays 1.
            return quotaValue == -1 ? 1 : Math.Min(quotaValue, 1);
        }
    }
}
