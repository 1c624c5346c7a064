/*
 * Handles a plain Intune Win32 app whose stored config is sent to Azure as is through
 * ToWinAppConfig, with no org-specific data added. Its version is never refreshed and it never
 * asks for an extra update, so only the caller's own create or update calls change it in Azure.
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
	public class IntuneWinAppExecutor : IIntuneAppExecutor
	{
		private IntuneAppsEntity _intuneApp;
		private IntuneAppInfo _appInfo;

		public IntuneWinAppExecutor(IntuneAppsEntity intuneApp, IntuneAppInfo appInfo)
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
			return await orgContext.Mos.CreateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToWinAppConfig());
		}

		public async Task<string> UpdateAppInAzure(OrgContext orgContext)
		{
			return await orgContext.Mos.UpdateIntuneWinAppAsync(orgContext.O365Settings, AppInfo, _intuneApp.Config.ToWinAppConfig());
		}

		public bool RequireExtraUpdate(OrgContext orgContext)
		{
			return false;
		}
	}
}
