/*
 * Intune executor for a Windows installer app whose version is tracked by scraping a download
 * page. UpdateAppVersionAndUrl compares the stored version and expanded url with the latest .exe
 * entry found on that page. When either differs, it rewrites the entity config and pushes the new
 * url into the global agent settings. CreateAppInAzure and UpdateAppInAzure send the expanded Win
 * app config through orgContext.Mos. No extra update step is needed. Persisting the changed entity
 * config is not done here.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.Intune.Configs;
using TalleRex.Providers.Base.Intune;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors;

public class PureviewAppExecutor : IIntuneAppExecutor
{
    private readonly IntuneAppsEntity _intuneApp;
    private readonly IntuneAppInfo _appInfo;

    public PureviewAppExecutor(IntuneAppsEntity intuneApp, IntuneAppInfo appInfo)
    {
        _intuneApp = intuneApp;
        _appInfo = appInfo;
    }

    public IntuneAppInfo AppInfo => _appInfo;

    public IIntuneAppConfig DbConfig => JsonConvert.DeserializeObject<IntuneWinAppConfig>(_intuneApp.Config)!;

    public async Task<bool> UpdateAppVersionAndUrl(OrgContext orgContext)
    {
        // The url compared here is already placeholder-expanded by ToWinAppConfig, so a templated
        // stored url matches only if its expansion equals the scraped one.
        var currentVersion = _intuneApp.Config.ToWinAppConfig().Version;
        var currentUrl = _intuneApp.Config.ToWinAppConfig().InstallerUrl;

        var latest = await GetPureviewLatestVersion();

        var versionOrUrlChanged = false;
        if (latest.Version != currentVersion || currentUrl != latest.Url)
        {
            versionOrUrlChanged = true;
            // new Version throws if the scraped version string is not numeric dotted text. The
            // scraped url replaces any stored template.
            _intuneApp.UpdateWinAppConfigVersion(new Version(latest.Version), latest.Url);
            // Agent settings are updated only on a change, in the same call as the entity update.
            UpdateWinAgentSettingsPureviewUrl(latest.Url, orgContext);
        }

        return versionOrUrlChanged;
    }

    public async Task<Guid> CreateAppInAzure(OrgContext orgContext)
    {
        return await orgContext.Mos.CreateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToWinAppConfig());
    }

    public async Task<string> UpdateAppInAzure(OrgContext orgContext)
    {
        return await orgContext.Mos.UpdateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToWinAppConfig());
    }

    public bool RequireExtraUpdate(OrgContext orgContext) => false;

    private async Task<(string Url, string Version)> GetPureviewLatestVersion()
    {
        string? versionsHtml = null;
        try
        {
            using var httpClient = new HttpClient();
            using var requestMessage = new HttpRequestMessage(HttpMethod.Get, "https://www.microsoft.com/en-us/download/details.aspx?id=53018");
            requestMessage.Headers.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,image/avif,image/webp,image/apng,*/*;q=0.8,application/signed-exchange;v=b3;q=0.7");
            requestMessage.Headers.Add("Accept-Language", "en-US;q=0.9,en;q=0.8");

            var response = await httpClient.SendAsync(requestMessage);
            versionsHtml = await response.Content.ReadAsStringAsync();
            // A null page yields -2 and a missing marker yields -1. Either way the method throws,
            // and the index in the message tells the two apart.
            var substringStartIndex = versionsHtml?.IndexOf("__DLCDetails__=") ?? -2;
            if (substringStartIndex < 0)
            {
                throw new InvalidOperationException($"Can't find versions JSON. Index = {substringStartIndex}.");
            }
            var versionsJson = versionsHtml!.Substring(substringStartIndex + "__DLCDetails__=".Length);
            // Keeps the text from just after the marker up to the next "</script>", which is
            // expected to be a JSON object.
            versionsJson = versionsJson.Substring(0, versionsJson.IndexOf("</script>", StringComparison.Ordinal));
            // Reads the dlcDetailsView.downloadFile array and takes the first entry whose url ends
            // in ".exe". First throws if there is none, and a missing property throws through the
            // null-forgiving indexers.
            var versions = JsonConvert.DeserializeObject<JToken>(versionsJson)!["dlcDetailsView"]!["downloadFile"]!
                .Select(x =>
                {
                    return new
                    {
                        Url = x["url"]!.ToString(),
                        Version = x["version"]!.ToString()
                    };
                })
                .Where(x => x.Url.EndsWith(".exe")).First();

            if (string.IsNullOrEmpty(versions.Version)
                || string.IsNullOrEmpty(versions.Url))
            {
                throw new InvalidOperationException($"Can't find versions {versions.Version} or url {versions.Url}.");
            }

            return (versions.Url, versions.Version);
        }
        catch (Exception e)
        {
            // Every failure, including those thrown above, is wrapped together with whatever page
            // text was read, for diagnosis.
            throw new InvalidOperationException("GetPureviewLatestVersion failed, html: " + versionsHtml, e);
        }
    }

    /// <summary>
    /// Updates the encrypted url value under the Purview protection key for every agent setting
    /// with no ItemId, which appears to be the global scope.
    /// </summary>
    private void UpdateWinAgentSettingsPureviewUrl(string url, OrgContext orgContext)
    {
        var _dbContextFactory = orgContext.ServiceProvider.GetService<IDbContextFactory>()!;
        var _systemController = orgContext.ServiceProvider.GetService<ISystemController>()!;
        using var context = _dbContextFactory.Create();
        // First throws if no key with this name exists.
        var keyId = context.WinAgentSettingsKeys.Where(x => x.Name == WinAgentSettingsKey.PurviewInfoProtectionUrl.Name).Select(x => x.Id).First();
        var settingIds = context.WinAgentSettings.Where(x => x.ItemId == null).Select(x => x.Id).ToArray();
        foreach (var settId in settingIds)
        {
            var wars = context.WinAgentSettingsValues.Where(x => x.SettingId == settId && x.KeyId == keyId).ToArray();
            foreach (var war in wars)
            {
                // Empty values are left as they are, so a setting whose value is blank is never
                // filled in.
                if (!string.IsNullOrEmpty(war.Value))
                {
                    if (_systemController.DecryptBigData(war.Value) != url)
                    {
                        // The row is removed and a new encrypted one added rather than edited.
                        // Changes are saved per replaced row.
                        context.WinAgentSettingsValues.Remove(war);
                        context.WinAgentSettingsValues.Add(new WinAgentSettingsValuesEntity()
                        {
                            KeyId = keyId,
                            SettingId = settId,
                            Value = _systemController.EncryptBigData(url)
                        });
                        context.SaveChanges();
                    }
                }
                // Only the first matching value row of each setting is examined.
                break;
            }
        }
    }
}
