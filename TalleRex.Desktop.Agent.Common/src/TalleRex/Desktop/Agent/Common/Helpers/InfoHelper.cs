/*
 * Builds an inventory snapshot of the machine, made up of system info, WSUS policy, a
 * ScreenConnect id and active local accounts. It serialises the snapshot to JSON and compares it
 * with the last JSON stored on the service manager. The snapshot is returned, and the cache
 * updated, only when the JSON differs. The private helpers log errors and return null, so a
 * snapshot can still be built with those parts empty. GetInfo returns null both when nothing
 * changed and on error.
 */
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Providers.WinAgent;
using TalleRex.Providers.WinAgent.Infos;
using System;
using System.Management;
using System.Linq;
using System.Web.Script.Serialization;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
	public class InfoHelper
	{
		/// <summary>
		/// Construct new Info object and store it to serviceManager object
		/// If info already exists only comparison is executed
		/// </summary>
		/// <returns>AgentInfo with the current values, null if error or equals</returns>
		public static AgentInfo GetInfo(IServiceManager serviceManager)
		{
			try
			{
				var info = new AgentInfo();
				var sysInfo = new TalleRex.Providers.WinAgent.DeviceInfo();
				// These fields are set before the comparison, so a WSUS or ScreenConnect change
				// alone makes the snapshot count as new.
				sysInfo.GetSystemInfo.WsusServer = GetWsusServerInfo();
				sysInfo.GetSystemInfo.ScreenConnectID = ScreenConnectIntegration.GetScreenConnectID();
				Log.For(typeof(InfoHelper)).Info("Get local accounts");
				info.Accounts = GetLocalAccounts();
				Log.For(typeof(InfoHelper)).Info("Get system info");
				info.SystemInfo = sysInfo.GetSystemInfo;
				// Comparing whole JSON strings catches a change in any field, for example one more
				// local account.
				var js = new JavaScriptSerializer();
				var stringInfo = js.Serialize(info);
				var oldInfo = serviceManager.GetCachedInfo();
				// An empty cache, as on first run, always counts as a change.
				if (!string.IsNullOrEmpty(oldInfo) && oldInfo.Equals(stringInfo))
				{
					Log.For(typeof(InfoHelper)).Info("GetInfo from cache");
					return null;
				}
				Log.For(typeof(InfoHelper)).Info($"GetInfo get from new value. Old Info (length: {oldInfo?.Length}) is different from New info (length: {stringInfo.Length})");
				// The cache is updated before returning, so an immediate second call with
				// identical data returns null.
				serviceManager.SetCachedInfo(stringInfo);
				return info;
			}
			catch (Exception e)
			{
				Log.For(typeof(InfoHelper)).Error("Error getting info", e);
				return null;
			}
		}

		private static AccountInfo[] GetLocalAccounts()
		{
			try
			{
				var searcher =
					new ManagementObjectSearcher(
						"SELECT * FROM Win32_UserAccount");

				// The filter keeps enabled, unlocked local accounts whose SIDType is 1, a user
				// SID, and drops HomeGroupUser$. A null property makes the cast throw, and the
				// method then returns null.
				var accounts =
					searcher.Get()
						.Cast<ManagementObject>()
						.Where(u => (bool) u["LocalAccount"] &&
							!(bool)u["Disabled"] &&
							!(bool)u["Lockout"] &&
							int.Parse(u["SIDType"].ToString()) == 1 &&
							u["Name"].ToString() != "HomeGroupUser$");

				var localUsers = accounts.Select(account => new AccountInfo
					{
						FullName = account["Caption"]?.ToString()
					})
					.ToList();

				return localUsers.ToArray();
			}
			catch (Exception e)
			{
				Log.For(typeof(InfoHelper)).Error(e.Message, e);
				return null;
			}
		}

		private static DeviceInfo_WsusServer GetWsusServerInfo()
		{
			Log.For(typeof(InfoHelper)).Info("Get WSUS server info...");
			try
			{
				var serviceManager = AppHelper.GetServiceManager();

				// Convert.ToBoolean turns a null result, from no service manager or no value, into
				// false.
				bool isWsusServerUsed = Convert.ToBoolean(
					serviceManager?
					.GetHklmKey(@"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate\AU",
						"UseWUServer")
					);

				string wsusServerUrl = Convert.ToString(
						serviceManager?.GetHklmKey(@"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate",
						"WUServer"));

				Log.For(typeof(InfoHelper)).Info("WSUS server info obtained.");

				return new DeviceInfo_WsusServer {
					IsWsusServerUsed = isWsusServerUsed,
					WsusServerUrl = wsusServerUrl
				};
			}
			catch (Exception ex)
			{
				Log.For(typeof(InfoHelper)).Error(ex.Message, ex);
				return null;
			}
		}
	}
}
