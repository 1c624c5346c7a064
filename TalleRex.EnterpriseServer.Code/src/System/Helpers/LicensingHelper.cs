/*
 * Keeps the server's license and turns it into quota limits. The license XML and an auto-renew
 * flag are stored in the "LicenseSettings" system settings, and the licensing server is called
 * over HTTP to request, update or look up licenses. SetLicense and RefreshLicense both end in
 * RefreshLicenseHostingPlan, which builds a hosting plan from the license quotas and attaches it
 * to the server admin package. RefreshLicense first checks the stored license's signature against
 * the embedded public key, then its validity, and falls back to a plan with no quotas or with
 * capped quotas. The remote calls share GetHttpClientHandler for proxy use; request methods log
 * failures and rethrow, while lookup methods return an empty or default answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.System.Helpers;

public class LicensingHelper : ILicensingHelper
{
    #region Constructor

    private const string LICENSE_SERVER_URL = "https://licensing.example";
    /// <summary>
    /// Public key that VerifySign checks every license signature against, in both RefreshLicense
    /// and VerifyLicense.
    /// </summary>
    private const string LICENSE_PUBLIC_KEY = "<RSAKeyValue><Modulus>t/A2G1Vbso4nwOhWHXoW4Y3JFcC3z2jqLDtyOlyqdTwviz" +
                                              "+4+60kCTVVOkA8Wu7LvHym1xczPqvniZSuPXoBcl8f6erKeh18sFt" +
                                              "7GCSF3oGLhoXtypLNLtKKc+2NDSdM6V1WSlYjRlyQ5+pOEbqFkrr8N6aMrb3jN6WzfQuKOTM=</" +
                                              "Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

    /// <summary>
    /// The license plan is always owned by user 1 and attached to package 1.
    /// </summary>
    private const int SERVER_ADMIN_USER_ID = 1;
    private const int SERVER_ADMIN_PACKAGE_ID = 1;
    private const string LICENSE_PLAN_NAME = "License Plan";
    private const string LICENSE_CACHE_KEY = "LicenseNotChangedCache";
    private const int LICENSE_CACHE_TIMEOUT = 5;

    private readonly Defer<ISystemController> _systemController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<IPackageController> _packageController;
    private readonly ITaskManager _taskManager;
    private readonly Data.IDataProvider _dataProvider;
    private readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

    public LicensingHelper(SecurityContext securityContext, Defer<ISystemController> systemController,
        Defer<IPackageController> packageController, ITaskManager taskManager, Data.IDataProvider dataProvider)
    {
        _systemController = systemController;
        _securityContext = securityContext;
        _packageController = packageController;
        _taskManager = taskManager;
        _dataProvider = dataProvider;
    }

    #endregion

    #region ILicensingHelper Members

    public string GetCurrentLicense()
    {
        SystemSettings systemSettings = _systemController.Value.GetSystemSettingsInternal(
            "LicenseSettings", true);
        // An empty stored value is reported as null, the same as having no settings at all.
        return systemSettings is null || String.IsNullOrEmpty(systemSettings["CurrentLicense"])
            ? null
            : systemSettings["CurrentLicense"];
    }

    /// <summary>
    /// No signature or validity check is done here: the quotas are applied as the license states
    /// them, with isLicenseValid true. The returned value is the result of saving the setting, not
    /// of the plan refresh.
    /// </summary>
    public int SetLicense(string licenseXml)
    {
        ClearLicenseCache();

        int result = _systemController.Value.SetSystemSetting(
            "LicenseSettings",
            "CurrentLicense",
            licenseXml);

        RefreshLicenseHostingPlan(CreateLicenseHostingPlan(licenseXml));
        return result;
    }

    public LicenseCommonSettings GetLicenseCommonSettings()
    {
        SystemSettings systemSettings = _systemController.Value.GetSystemSettingsInternal(
            "LicenseSettings", true);
        return systemSettings is null
            ? null
            : new LicenseCommonSettings
            {
                AutoRenew = EsCodeCommonUtils.ParseBool(systemSettings["LicenseAutoRenew"], true)
            };
    }

    public int SetLicenseCommonSettings(LicenseCommonSettings commonSettings)
    {
        ClearLicenseCache();

        // Stored through bool.ToString, so the setting holds "True" or "False".
        return _systemController.Value.SetSystemSetting("LicenseSettings", "LicenseAutoRenew",
            commonSettings.AutoRenew.ToString());
    }

    /// <summary>
    /// Any failure, whether an exception or a non-success status, yields an empty string, so an
    /// empty answer and a failed call look the same to the caller.
    /// </summary>
    public async Task<string> GetExistedAsync(string sid, ProxySettings proxySettings)
    {
        try
        {
            using HttpClient client = new(GetHttpClientHandler(proxySettings));
            HttpResponseMessage response = HttpClientHelper.PostData(client, LICENSE_SERVER_URL, "api/getexisted", sid);

            return !response.IsSuccessStatusCode ? "" : await HttpClientHelper.GetResultAsync(response);
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// This call uses a plain HttpClient, so the proxy settings used by the other remote calls do
    /// not apply here.
    /// </summary>
    public async Task<string> GetBillingUrl(string sid)
    {
        using RunningBackgroundTask _ = _taskManager.StartTask("SYSTEM", "REQUEST_GET_EXISTED");

        using HttpClient client = new();

        try
        {
            string result = await client.GetStringAsync("https://licensing.example/api/billingurl/" + sid);
            // The body arrives as a quoted string, so surrounding double quotes are stripped.
            return result.Trim('"');
        }
        catch (Exception ex)
        {
            using RunningBackgroundTask __ = _taskManager.StartTask("SYSTEM", "GET_BILLING_URL_ERROR");

            _taskManager.Write(LICENSE_SERVER_URL);
            _taskManager.WriteError(ex);

            return "";
        }
    }

    public void RefreshLicense()
    {
        // Callers that fail the admin check return without any effect and without an error.
        if (_securityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
        {
            return;
        }

        string licenseXml = GetCurrentLicense();

        HostingPlanInfo hostingPlan;
        // A missing license reaches here as null; a failed signature gives a plan with no quotas
        // at all.
        if (LicenseManager.VerifySign(licenseXml, LICENSE_PUBLIC_KEY) < 0)
        {
            hostingPlan = CreateEmptyHostingPlan();
        }
        else
        {
            // A correctly signed license that CheckLicense rejects still supplies its quotas, but
            // each is capped by GetHostingPlanQuotaValue.
            hostingPlan = LicenseManager.CheckLicense(licenseXml) < 0
                ? CreateExpiredHostingPlan(licenseXml)
                : CreateLicenseHostingPlan(licenseXml);
        }

        RefreshLicenseHostingPlan(hostingPlan);
    }

    /// <summary>
    /// Returns the negative code from the signature check if it fails, otherwise whatever
    /// CheckLicense returns; any exception is logged and reported as -1.
    /// </summary>
    public int VerifyLicense(string licenseXml)
    {
        try
        {
            int verifyResult = LicenseManager.VerifySign(licenseXml, LICENSE_PUBLIC_KEY);
            if (verifyResult < 0)
            {
                return verifyResult;
            }

            return LicenseManager.CheckLicense(licenseXml);
        }
        catch (Exception ex)
        {
            using RunningBackgroundTask _ = _taskManager.StartTask("SYSTEM", "CHECK_LICENSE_ERROR");
            _taskManager.Write(LICENSE_SERVER_URL);
            _taskManager.WriteError(ex);
            return -1;
        }
    }

    public async Task<string> RequestFreeLicenseAsync(LicenseFile license, ProxySettings proxySettings)
    {
        using RunningBackgroundTask _ = _taskManager.StartTask("SYSTEM", "REQUEST_FREE_LICENSE");

        try
        {
            using HttpClient client = new(GetHttpClientHandler(proxySettings));

            // The computer SID is sent only on Windows; on other systems the field is cleared to
            // null.
            license.ComputerSID = OperatingSystem.IsWindows()
                ? LicenseManager.GetComputerSid()
                : null;

            // The outgoing license is written to the task log before it is sent.
            license.WriteObject(_taskManager);

            HttpResponseMessage response = HttpClientHelper.PostData(client, LICENSE_SERVER_URL, "api/getfree", license);
            if (!response.IsSuccessStatusCode)
            {
                // A non-success status becomes an exception, so the catch below logs it and
                // rethrows it to the caller.
                throw new Exception(response.ReasonPhrase);
            }

            return await HttpClientHelper.GetResultAsync(response);
        }
        catch (Exception ex)
        {
            _taskManager.Write(LICENSE_SERVER_URL);
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Follows the same steps as RequestFreeLicenseAsync, posting to the premium endpoint instead.
    /// </summary>
    public async Task<string> RequestPremiumLicenseAsync(LicenseFile license, ProxySettings proxySettings)
    {
        using RunningBackgroundTask _ = _taskManager.StartTask("SYSTEM", "REQUEST_PREMIUM_LICENSE");

        try
        {
            using HttpClient client = new(GetHttpClientHandler(proxySettings));

            license.ComputerSID = OperatingSystem.IsWindows()
                ? LicenseManager.GetComputerSid()
                : null;

            license.WriteObject(_taskManager);

            HttpResponseMessage response =
                HttpClientHelper.PostData(client, LICENSE_SERVER_URL, "api/getpremium", license);

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(response.ReasonPhrase);
            }

            return await HttpClientHelper.GetResultAsync(response);
        }
        catch (Exception ex)
        {
            _taskManager.Write(LICENSE_SERVER_URL);
            _taskManager.WriteError(ex);
            throw;
        }
    }

    public async Task<string> UpdateLicenseAsync(string licenseXml, ProxySettings proxySettings)
    {
        using RunningBackgroundTask _ = _taskManager.StartTask("SYSTEM", "UPDATE_LICENSE");

        try
        {
            using HttpClient client = new(GetHttpClientHandler(proxySettings));

            licenseXml.WriteObject(_taskManager);

            HttpResponseMessage response = HttpClientHelper.PostData(client, LICENSE_SERVER_URL, "api/update",
                licenseXml);

            if (!response.IsSuccessStatusCode)
            {
                string responseText = null;
                // The response body is added to the error so the server's explanation reaches the
                // log. If reading the body fails, a note replaces it and the status is still
                // reported.
                try
                {
                    responseText = response.Content.ReadAsStringAsync().Result;
                }
                catch (Exception ex)
                {
                    responseText = "Failed to read content (" + ex.Message + ")";
                }

                throw new Exception(response.ReasonPhrase + ": " + responseText);
            }

            return await HttpClientHelper.GetResultAsync(response);
        }
        catch (Exception ex)
        {
            _taskManager.Write(LICENSE_SERVER_URL);
            _taskManager.WriteError(ex);
            throw;
        }
    }

    public async Task<string> GetDefaultFreeTemplateAsync(ProxySettings proxySettings)
    {
        try
        {
            using HttpClient client = new(GetHttpClientHandler(proxySettings));
            // A 10-second limit applies; a timeout or any other failure is logged and returns
            // null.
            client.Timeout = TimeSpan.FromSeconds(10);
            HttpResponseMessage response = await client.GetAsync($"{LICENSE_SERVER_URL}/api/default-free-template");
            return !response.IsSuccessStatusCode ? null : await HttpClientHelper.GetResultAsync(response);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            return null;
        }
    }

    public async Task<bool> IsTrialLicenseUsedAsync(string sid, ProxySettings proxySettings)
    {
        try
        {
            using HttpClient client = new(GetHttpClientHandler(proxySettings));

            HttpResponseMessage response = await client.GetAsync($"{LICENSE_SERVER_URL}/api/trial-used/{sid}");
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            string text = await HttpClientHelper.GetResultAsync(response);
            // TryParse leaves isUsed false when the text is not a boolean: "True" gives true,
            // while "yes" or an empty body gives false.
            bool.TryParse(text, out bool isUsed);
            return isUsed;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            return false;
        }
    }
    
    #endregion

    #region Utils

    private void ClearLicenseCache()
    {
    }

    private HttpClientHandler GetHttpClientHandler(ProxySettings proxySettings)
    {
        // UseProxy follows Enabled, so disabled settings send requests without any proxy.
        return new HttpClientHandler
        {
            Proxy = proxySettings.GetWebProxy(),
            UseProxy = proxySettings.Enabled
        };
    }

    #endregion

    #region Update License Package

    /// <summary>
    /// The license plan is created once and reused afterwards. If the admin package already has a
    /// plan, its id is copied into the new plan so the update overwrites it, and the write happens
    /// only when the quotas differ. Otherwise the plan is added and its new id stored on the
    /// package.
    /// </summary>
    private void RefreshLicenseHostingPlan(HostingPlanInfo hostingPlan)
    {
        PackageInfo package = _packageController.Value.GetPackage(SERVER_ADMIN_PACKAGE_ID);

        bool needToSetId = false;

        if (package.PlanId > 0)
        {
            hostingPlan.PlanId = package.PlanId;

            List<HostingPlanQuotaInfo>? currentLicenseQuotas =
                _dataProvider.GetHostingPlanQuotasInfo(package.PlanId);

            if (!CompareQuotas(hostingPlan.Quotas, currentLicenseQuotas))
            {
                needToSetId = true;
                _packageController.Value.UpdateHostingPlan(hostingPlan);
            }
        }
        else
        {
            needToSetId = true;
            package.PlanId = _packageController.Value.AddHostingPlan(hostingPlan);
        }

        // The package is saved after a plan is created or changed, and left untouched when the
        // quotas already match.
        if (needToSetId)
        {
            _packageController.Value.UpdatePackage(package, false);
        }
    }

    /// <summary>
    /// Joins the two lists on QuotaId and treats them as equal only if every quota in each list has
    /// a match and all values agree. Example: license {1:5, 2:-1} and stored {1:5, 2:-1} give two
    /// pairs, both counts match, so the result is true. Stored {1:5} gives one pair, which is not
    /// 2, so the result is false. Duplicate ids multiply the pairs and make the counts fail.
    /// </summary>
    private bool CompareQuotas(HostingPlanQuotaInfo[] licenseQuotas, List<HostingPlanQuotaInfo>? currentLicensesQuotas)
    {
        List<(int QuotaId, int Value1, int Value2)> sameSet =
        [
            ..licenseQuotas.Join(currentLicensesQuotas,
                info => info.QuotaId,
                info => info.QuotaId,
                (info1, info2) => (info1.QuotaId, info1.QuotaValue, info2.QuotaValue))
        ];

        return sameSet.Count == licenseQuotas.Length &&
               sameSet.Count == currentLicensesQuotas.Count &&
               sameSet.All(arg => arg.Value1 == arg.Value2);
    }

    #endregion

    #region License Package

    private HostingPlanInfo CreateLicenseHostingPlan(string licenseXml)
    {
        return CreateHostingPlan(licenseXml);
    }

    private HostingPlanInfo CreateExpiredHostingPlan(string licenseXml)
    {
        return CreateHostingPlan(licenseXml, false);
    }

    private HostingPlanInfo CreateEmptyHostingPlan()
    {
        return CreateHostingPlan(isLicenseValid: false);
    }

    /// <summary>
    /// Every plan starts free, with no groups and no quotas; quotas are filled in only when license
    /// XML is given, so the plan with no license has none.
    /// </summary>
    private HostingPlanInfo CreateHostingPlan(string licenseXml = null, bool isLicenseValid = true)
    {
        HostingPlanInfo result = new()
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
            Groups = [],
            Quotas = []
        };

        if (!String.IsNullOrWhiteSpace(licenseXml))
        {
            List<HostingPlanQuotaInfo> hostingPlanQuotas = [];
            LicenseFileQuota[] licenseQuotas = LicenseManager.GetLicenseFromString(licenseXml).Quotas;

            // Every quota known to the system, plus the account management quotas, gets an entry
            // whether or not the license mentions it.
            foreach (QuotaInfo quota in GetQuotas())
            {
                LicenseFileQuota licenseFileQuota = licenseQuotas.FirstOrDefault(q =>
                    LicenseManager.IsQuotasEquals(q, quota.QuotaId, quota.GroupId));

                // A quota the license does not list is unlimited: 1 for Allocated quota types, -1
                // for all others.
                int hostingQuotaValue = licenseFileQuota is null
                    ? GetUnlimited(quota.QuotaTypeId)
                    : GetHostingPlanQuotaValue(licenseFileQuota.QuotaValue, isLicenseValid);

                // Quotas in service-level groups are set to -1 regardless of the license or its
                // validity.
                if (LicenseManager.IsServiceLevelQuota(quota.GroupId))
                {
                    hostingQuotaValue = -1;
                }

                hostingPlanQuotas.Add(new HostingPlanQuotaInfo
                {
                    QuotaId = quota.QuotaId,
                    QuotaValue = hostingQuotaValue
                });
            }

            result.Quotas = hostingPlanQuotas.ToArray();
        }

        return result;
    }

    private int GetUnlimited(int quotaTypeId)
    {
        return quotaTypeId switch
        {
            (int)QuotaTypes.Allocated => 1,
            _ => -1
        };
    }

    /// <summary>
    /// A valid license passes its value through. An invalid one caps the value at 1: -1 becomes 1,
    /// 10 becomes 1, 0 stays 0, and other negatives such as -2 stay as they are.
    /// </summary>
    private int GetHostingPlanQuotaValue(int quotaValue, bool isLicenseValid)
    {
        if (isLicenseValid)
        {
            return quotaValue;
        }

        return quotaValue == -1 ? 1 : Math.Min(quotaValue, 1);
    }

    private List<QuotaInfo> GetQuotas()
    {
        // The list of system quotas is extended in place with the account management quotas.
        List<QuotaInfo> quotas = _systemController.Value.GetQuotas();
        List<QuotaInfo> managementQuotas = _systemController.Value.GetAccountManagementQuotas();
        quotas.AddRange(managementQuotas);

        return quotas;
    }

    #endregion
}
