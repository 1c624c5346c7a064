/*
 * Wraps an Intune Win32 app record whose uploaded config is filled in with the org's Huntress data
 * through ToHuntressAppConfig. No version scraping happens here, so UpdateAppVersionAndUrl always
 * reports no change. A re-push is requested only after the org's Huntress keys change.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.Intune.Configs;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors
{
	public class HuntressAppExecutor : IIntuneAppExecutor
	{
		private IntuneAppsEntity _intuneApp;
		private IntuneAppInfo _appInfo;

		public HuntressAppExecutor(IntuneAppsEntity intuneApp, IntuneAppInfo appInfo)
		{
			_intuneApp = intuneApp;
			_appInfo = appInfo;
		}

		public IntuneAppInfo AppInfo => _appInfo;

		public IIntuneAppConfig DbConfig { get => JsonConvert.DeserializeObject<IntuneWinAppConfig>(_intuneApp.Config); }

		public Task<bool> UpdateAppVersionAndUrl(OrgContext orgContext)
		{
			return Task.FromResult(false);
		}

		public async Task<Guid> CreateAppInAzure(OrgContext orgContext)
		{
			return await orgContext.Mos.CreateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToHuntressAppConfig(orgContext));
		}

		public async Task<string> UpdateAppInAzure(OrgContext orgContext)
		{
			return await orgContext.Mos.UpdateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToHuntressAppConfig(orgContext));
		}

		public bool RequireExtraUpdate(OrgContext orgContext)
		{
			// No recorded key update means no extra push. Otherwise, a key change later than the
			// app's last update, both compared in UTC, forces one so the pushed config carries the
			// current keys.
			if (orgContext.HuntressKeysUpdatedUtc.HasValue)
			{
				return orgContext.HuntressKeysUpdatedUtc.Value > _intuneApp.LastUpdated.UtcDateTime;
			}
			return false;
		}
	}
}
