/*
 * Follows the same scrape-and-compare flow as AutopilotAppExecutor, pointed at a different package
 * page. Creation, the Azure push and the extra-update check are inherited from the base class.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune.Executors
{
	public class AutopilotBetaAppExecutor : AutopilotAppExecutor, IIntuneAppExecutor
	{
		private readonly IntuneAppsEntity _intuneApp;

		public AutopilotBetaAppExecutor(IntuneAppsEntity intuneApp, Providers.Base.Intune.IntuneAppInfo appInfo) : base(intuneApp, appInfo)
		{
			_intuneApp = intuneApp;
		}
		/// <summary>
		/// Hides the base method. Because the class lists IIntuneAppExecutor again, calls through
		/// the interface reach this version, while calls through an AutopilotAppExecutor reference
		/// run the base one.
		/// </summary>
		public new async Task<bool> UpdateAppVersionAndUrl(OrgContext orgContext)
		{
			var currentVersion = _intuneApp.Config.ToWinAppConfig().Version;
			var latestVersion = await GetLatestVersion("https://choco.example/packages/tallerexdesktopagent21");
			if (latestVersion.ToString() == currentVersion)
			{
				return false;
			}
			_intuneApp.UpdateWinAppConfigVersion(latestVersion);
			return true;
		}


	}
}
