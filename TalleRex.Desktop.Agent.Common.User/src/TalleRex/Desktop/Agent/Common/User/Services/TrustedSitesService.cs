/*
 * Keeps the current user's zone map in the registry in step with a list of sites built from
 * organization settings, the agent API URL and configured WebDAV domains. SetTrustedSites drives
 * the run: it applies per-zone logon settings, reads the list saved by the previous run and keeps
 * only entries the registry still confirms, and compares that with the new list. It then deletes
 * domains that dropped out, writes new or changed entries, and saves the new list for the next
 * comparison. Each site lives under Domains\<last two host labels>\<remaining labels> as a DWORD
 * named after the URL scheme, holding 2 for the Trusted zone and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class TrustedSitesService : Singleton<TrustedSitesService>
    {
        public const string TrustedSitesRegistryPath =
            "Software\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\Internet Settings\\\\ZoneMap\\\\Domains\\\\";

        private TrustedSitesService()
        {
        }

        private int GetZoneValue(TrustedSiteZone zone) 
            => zone == TrustedSiteZone.Trusted ? 2 : 1;

        public void SetTrustedSites()
        {
            try
            {
                this.Log.Info("Trusted sites setting started...");
                // This is read before anything is written, so it reflects the previous run's saved
                // list filtered by what the registry still holds.
                var localTalleRexTrustedSites = this.GetLocalTalleRexTrustedSites();
                var orgInfo = Singleton<ServiceManagerProvider>.Inst.GetServiceManager().GetOrgSettings();
                this.SetZoneSettings(orgInfo?.InternetZoneSettings);
                // The organization's own list wins; only when it is null is a second server call
                // made, whose plain URLs become sites with the default zone.
                var talleRexTrustedSitesFromApi = (orgInfo.TrustedSites
                        ?.ToList()
                    ?? Singleton<ServiceManagerProvider>.Inst.GetServiceManager().GetTrustedSites()
                        .Select(o => new TrustedSite { Url = o })
                        .ToList());
                var apiUrl = Singleton<UserApiService>.Inst.GetApiFromRegistry();
                this.Log.Info("Add apiUrl " + apiUrl + " to Trusted Sites");
                talleRexTrustedSitesFromApi.Add(new TrustedSite()
                {
                    Url = apiUrl
                });
                // A missing setting becomes an empty array, which leads to the "not specified" log
                // below.
                var webDavDomains = SettingsHelper.Get<string[]>(Singleton<CommonSettings>.Inst, CommonSettingKeys.DriveMappingProviderWebDavDomains) ?? new string[0];
                var talleRexTrustedSitesFromDriveMapping = webDavDomains
                    .Select(d => "https://" + d)
                    .Union(webDavDomains.Select(d => "file://" + d + "@SSL"))
                    .ToArray();

                if (talleRexTrustedSitesFromDriveMapping != null && talleRexTrustedSitesFromDriveMapping.Length != 0)
                {
                    this.Log.Info($"Add WebDavDomains (DriveMappingProvider) {string.Join(", ", talleRexTrustedSitesFromDriveMapping)} to Trusted Sites");
                    talleRexTrustedSitesFromApi.AddRange(talleRexTrustedSitesFromDriveMapping.Select(d => new TrustedSite { Url = d }));
                }
                else
                {
                    this.Log.Info($"WebDavDomains (DriveMappingProvider) is not specified");
                }

                // Dropped sites are matched by exact URL text only, so a zone change alone does
                // not remove a site.
                var trustedSitesForRemovingCheck = localTalleRexTrustedSites.Where(o => 
                    talleRexTrustedSitesFromApi.All(o1 => o1.Url != o.Url)).ToList();
                // A site is written when no saved entry has both its URL and its zone, or when it
                // shares a domain with a site being removed, because removal deletes the whole
                // domain key and would take this site's value with it.
                var trustedSitesForAddingCheck = talleRexTrustedSitesFromApi.Where(o =>
                    localTalleRexTrustedSites.All(o1 => o1.Url != o.Url || o1.Url == o.Url && o1.Zone != o.Zone)
                    || trustedSitesForRemovingCheck.Any(r => this.GetDomainName(r.Url) == this.GetDomainName(o.Url))).ToList();
                this.Log.Info($"Removed trusted sites:");
                trustedSitesForRemovingCheck.ForEach(it => this.Log.Info(it));
                this.Log.Info("New (or Updated) trusted sites:");
                trustedSitesForAddingCheck.ForEach(it => this.Log.Info(it));

                // Removal must run before adding, or the values re-added by the shared-domain rule
                // above would be deleted again.
                if (trustedSitesForRemovingCheck.Count != 0)
                {
                    this.RemoveTrustedSites(trustedSitesForRemovingCheck);
                }

                if (trustedSitesForAddingCheck.Count != 0)
                {
                    this.AddOrUpdateTrustedSites(trustedSitesForAddingCheck);
                }

                // This is reached only when no step above threw, so after a failed registry write
                // the old saved list stays and the next run recomputes the differences.
                this.UpdateTrustedSitesInUserSettings(talleRexTrustedSitesFromApi);
                this.Log.Info("Trusted sites setting finished.");
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a caller never sees a failure here.
                this.Log.Error(ex.Message);
            }
        }

        public void SetZoneSettings(int zone, InternetZoneSettingsValue settings)
        {
                if (settings?.Logon != null)
                {
                    // Written only when a Logon value is present; the value's decimal digits are
                    // reread as hexadecimal, e.g. a Logon of 20000 is stored as 0x20000 (131072)
                    // under the zone's 1A00 entry.
                    RegistryService.Inst.SetHkcuKey(
                            $"Software\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\Internet Settings\\\\Zones\\\\{zone}",
                            "1A00",
                            Convert.ToInt32(((int)(settings?.Logon)).ToString(), 16)
                        );
                }
        }

        public void SetZoneSettings(InternetZoneSettings settings)
        {
            try
            {
                // Zones are numbered 1 to 4 as below; an exception in one zone skips those after
                // it.
                this.SetZoneSettings(1, settings?.Intranet);
                this.SetZoneSettings(2, settings?.Trusted);
                this.SetZoneSettings(3, settings?.Internet);
                this.SetZoneSettings(4, settings?.Restricted);
            }
            catch (Exception e)
            {
                this.Log.Error(e, $"{nameof(this.SetZoneSettings)} error");
            }
        }

        private IList<TrustedSite> GetLocalTalleRexTrustedSites()
        {
            this.Log.Info("Getting local trusted sites started...");
            try
            {
                var list = UserSettingsHelper.Get<string[]>(Singleton<UserSettings>.Inst, UserSettingKeys.TrustedSites)?.ToList()
                           ?? new List<string>();
                // Bare URLs without a brace become sites with the default zone, and other entries
                // are parsed as JSON. The IsTrustedSite filter then drops entries whose registry
                // value is missing or holds another zone, so SetTrustedSites writes those again
                // when they are still wanted.
                var localTalleRexTrustedSites = list
                    .Select(o =>
                           !o.Contains("{") ? new TrustedSite {Url = o} :
                            JsonConvert.DeserializeObject<TrustedSite>(o))
                    .Where(this.IsTrustedSite).ToList();

                if (localTalleRexTrustedSites == null)
                {
                    localTalleRexTrustedSites = new List<TrustedSite>();
                }

                this.Log.Info("Local trusted sites:");
                localTalleRexTrustedSites.ToList().ForEach(it => this.Log.Info(it));
                return localTalleRexTrustedSites;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex.Message);
                // On any error, such as a saved URL without "//", the empty list means nothing is
                // removed and every new site is written.
                return new List<TrustedSite>();
            }
        }

        public bool IsTrustedSite(TrustedSite trustedSite)
        {
            this.Log.Info($"Check if site {trustedSite} setted as trusted...");
            var domainName = this.GetDomainName(trustedSite.Url);
            var thirdLevelDomainName = this.GetThirdLevelDomainName(trustedSite.Url);
            var protocol = trustedSite.Url.Split(':')[0];
            var subKeyPath = TrustedSitesRegistryPath + domainName;
            this.Log.Info("Try to open subkey " + subKeyPath);
            var subkey = Registry.CurrentUser.OpenSubKey(subKeyPath, true);
            if (subkey == null)
            {
                this.Log.Info("Subkey equals null.");
                return false;
            }

            if (!string.IsNullOrEmpty(thirdLevelDomainName))
            {
                var thirdLevelDomainSubKeyPath = subKeyPath + "\\\\" + thirdLevelDomainName;
                this.Log.Info("Try to open subkey " + thirdLevelDomainSubKeyPath);
                var thirdLevelDomainSubKey =
                    Registry.CurrentUser.OpenSubKey(thirdLevelDomainSubKeyPath, true);
                return thirdLevelDomainSubKey != null && this.IsSubkeyHasProtocolInstalled(thirdLevelDomainSubKey,
                    protocol, trustedSite.Zone);
            }

            return this.IsSubkeyHasProtocolInstalled(subkey, protocol, trustedSite.Zone);
        }

        private bool IsSubkeyHasProtocolInstalled(RegistryKey subkey, string protocol, TrustedSiteZone zone)
        {
            this.Log.Info($"Check if subkey {subkey} has installed {protocol}.");
            try
            {
                var value = subkey.GetValue(protocol);
                if (value == null)
                {
                    return false;
                }

                // A value that is not an integer counts as not installed instead of throwing.
                var result = int.TryParse(value.ToString(), out int val);
                this.Log.Info($"ThirdLevelDomainProtocolValueIsParsed = {result}, protocol = {val}");

                return result && val == this.GetZoneValue(zone);
            }
            catch (Exception ex)
            {
                this.Log.Error(ex.Message);
                throw;
            }
        }

        private void RemoveTrustedSites(IEnumerable<TrustedSite> trustedSites)
        {
            try
            {
                var urls = trustedSites.Select(o => this.GetDomainName(o.Url));

                foreach (var url in urls)
                {
                    var subKeyPath = TrustedSitesRegistryPath + url;
                    this.Log.Info("Remove subkey " + subKeyPath);
                    // Deletes the domain with every subdomain key under it; the false argument
                    // means a missing key or a repeated domain raises no error.
                    Registry.CurrentUser.DeleteSubKeyTree(subKeyPath, false);
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex.Message);
                throw;
            }
        }

        public void AddOrUpdateTrustedSites(IEnumerable<TrustedSite> trustedSites)
        {
            var apiUrl = Singleton<UserApiService>.Inst.GetApiFromRegistry();
            foreach (var trustedSite in trustedSites)
            {
                this.Log.Info($"Try to add trusted site {trustedSite}");
                var domainName = this.GetDomainName(trustedSite.Url);
                var thirdLevelDomainName = this.GetThirdLevelDomainName(trustedSite.Url);
                var subKeyPath = TrustedSitesRegistryPath + domainName;
                if (!string.IsNullOrEmpty(thirdLevelDomainName))
                {
                    subKeyPath = subKeyPath + "\\\\" + thirdLevelDomainName;
                }

                try
                {
                    var subKey = Registry.CurrentUser.OpenSubKey(subKeyPath, true);

                    if (subKey == null)
                    {
                        // The key is created and then reopened writable, since the value is set
                        // through the reopened key.
                        Registry.CurrentUser.CreateSubKey(subKeyPath);
                        subKey = Registry.CurrentUser.OpenSubKey(subKeyPath, true);
                    }

                    var protocol = trustedSite.Url.Split(':')[0];
                    this.Log.Info("Try to set protocol " + protocol + " for subkey " + subKeyPath);
                    subKey.SetValue(protocol, this.GetZoneValue(trustedSite.Zone), RegistryValueKind.DWord);
                }
                catch (Exception ex)
                {
                    this.Log.Error(ex.Message);
                    // Rethrowing stops the loop and leaves later sites unwritten.
                    throw;
                }

                // Explorer is restarted only when the API URL itself was written, compared
                // case-insensitively, so only runs where its saved entry was missing or its domain
                // was removed trigger a restart.
                if (string.Equals(trustedSite.Url, apiUrl, StringComparison.CurrentCultureIgnoreCase))
                {
                    Singleton<ServiceManagerProvider>.Inst.GetServiceManager()?.RestartExplorerProcess();
                }
            }
        }

        private string GetDomainName(string trustedSite)
        {
            this.Log.Info("Get domain name for site " + trustedSite + "...");
            try
            {
                // The URL must contain "//" and a host with at least two labels; otherwise the
                // indexing throws, which is logged and rethrown.
                var parts = Regex.Split(trustedSite, "//")[1].Split('/', ':')[0].Split('.');
                int len = parts.Length;
                // The last two labels only, e.g. "a.b.example.com" gives "example.com"; a port or
                // path is dropped first; the "@SSL" of a WebDAV entry stays on the last label.
                var domainName = parts[len - 2] + "." + parts[len - 1];
                this.Log.Info("Domain name " + domainName);
                return domainName;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex.Message);
                throw;
            }
        }

        private string GetThirdLevelDomainName(string trustedSite)
        {
            this.Log.Info("Get third level domain name for site " + trustedSite + "...");
            try
            {
                var shortTrustedSitesPath = Regex.Split(trustedSite, "//")[1].Split('/', ':')[0].Split('.').ToList();
                // Drops the last two labels, which leaves an empty string for a two-label host; a
                // one-label host makes RemoveRange throw.
                shortTrustedSitesPath.RemoveRange(shortTrustedSitesPath.Count - 2, 2);
                var thirdLevelDomainName = string.Join(".", shortTrustedSitesPath);
                this.Log.Info("Third level domain name: " + thirdLevelDomainName);
                return thirdLevelDomainName;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex.Message);
                throw;
            }
        }

        private void UpdateTrustedSitesInUserSettings(IEnumerable<TrustedSite> trustedSites)
        {
            // Saved as JSON strings, so the next read sees a brace and deserializes each entry
            // with its zone.
            UserSettingsHelper.Set(Singleton<UserSettings>.Inst, UserSettingKeys.TrustedSites,
                trustedSites.Select(JsonConvert.SerializeObject).ToArray());
        }
    }
}
