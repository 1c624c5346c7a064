/*
 * Drives one Intune Win32 app record whose version follows a package web page.
 * UpdateAppVersionAndUrl scrapes that page for the newest version and writes it into the entity's
 * config when it differs. CreateAppInAzure and UpdateAppInAzure then push the config, expanded
 * with org data by ToAutopilotAppConfig, through the proxy held in OrgContext. RequireExtraUpdate
 * asks for a push when the org's userless key was created after the app record was last updated.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Configs;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors
{
	public class AutopilotAppExecutor : IIntuneAppExecutor
	{
		private IntuneAppsEntity _intuneApp;
        private IntuneAppInfo _appInfo;

        public AutopilotAppExecutor(IntuneAppsEntity intuneApp, IntuneAppInfo appInfo)
		{
			_intuneApp = intuneApp;
            _appInfo = appInfo;
        }

        public IntuneAppInfo AppInfo { get => _appInfo; }

        /// <summary>
        /// Deserializes the stored JSON on every read, so each access yields a fresh config object,
        /// and edits to it do not change the entity's Config string.
        /// </summary>
        public IIntuneAppConfig DbConfig { get => JsonConvert.DeserializeObject<IntuneWinAppConfig>(_intuneApp.Config); }

        public async Task<bool> UpdateAppVersionAndUrl(OrgContext orgContext)
		{
			var currentVersion = _intuneApp.Config.ToWinAppConfig().Version;
			var latestVersion = await GetLatestVersion("https://choco.example/packages/tallerexdesktopagent20");
			if (latestVersion.ToString() == currentVersion)
			{
				return false;
			}
			_intuneApp.UpdateWinAppConfigVersion(latestVersion);
			return true;
		}

		public async Task<Guid> CreateAppInAzure(OrgContext orgContext)
		{
			return await orgContext.Mos.CreateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToAutopilotAppConfig(orgContext));
		}

		public async Task<string> UpdateAppInAzure(OrgContext orgContext)
		{
			return await orgContext.Mos.UpdateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToAutopilotAppConfig(orgContext));
		}

		public bool RequireExtraUpdate(OrgContext orgContext)
		{
			var unattendCreateDateUtc = orgContext.UserlessCreatedUtc;
			var IntuneAppCreateDateUtc = _intuneApp.LastUpdated.UtcDateTime; // UTC
			// UserlessCreatedUtc is nullable, and a lifted comparison with null yields false, so
			// an org without a userless key never asks for an extra update.
			return unattendCreateDateUtc > IntuneAppCreateDateUtc; // utc check
		}

		protected static async Task<Version> GetLatestVersion(string pageWithVersions)
		{
			using var hc = new HttpClient();

			// Download the webpage.
			var responseMessage = await hc.GetAsync(pageWithVersions);
			responseMessage.EnsureSuccessStatusCode();
			string versions = await responseMessage.Content.ReadAsStringAsync();

			// Extract the version.
			Regex r = new Regex(@"<h2>\s*([0-9]+(?:\.[0-9]+){2,})\s*</h2>", RegexOptions.IgnoreCase);
			var match = r.Match(versions);
			// A page without such a heading throws, and the whole page text goes into the message.
			if (!match.Success)
				throw new Exception("Could not find version in HTML: " + versions + ".");

			return new Version(match.Groups[1].Value);
		}
	}
}
