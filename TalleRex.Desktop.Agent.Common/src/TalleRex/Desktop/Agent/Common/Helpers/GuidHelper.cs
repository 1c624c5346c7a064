/*
 * Supplies two persistent identifiers, one per machine and one per user, each stored as a registry
 * value and created on first use. The device id is checked in the service manager's cache first,
 * then in HKLM; a new one is written, read back to confirm, and cached. The user id is read from
 * HKCU on every call and written when missing. Both methods log any exception and rethrow it.
 */
using TalleRex.Desktop.Agent.Common.Services;
using System;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
	public class GuidHelper
	{
		public static Guid GetDeviceGuid(Interfaces.IServiceManager serviceManager = null)
		{
			try
			{
				// With no argument, the application's shared service manager is used.
				if (serviceManager == null)
				{
					serviceManager = AppHelper.GetServiceManager();
				}

				if (serviceManager == null)
				{
					Log.For(typeof (SettingsHelper)).Error("Service manager equals null.");
					throw new Exception("Service manager equals null.");
				}

				var guid = serviceManager.GetCachedDeviceGuid();

				// A cached value skips the registry read entirely.
				if (guid != null)
				{
					Log.For(typeof(GuidHelper)).Info("GetDeviceGuid from cache");
					return (Guid)guid;
				}

				Log.For(typeof(GuidHelper)).Info("GetDeviceGuid from registry");

				string g = serviceManager.GetHklmKey(
					@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
					"TalleRexDeviceGuid")?.ToString();

				// A missing or empty value is treated as first run, so a fresh id is generated.
				if (string.IsNullOrEmpty(g))
				{
					Log.For(typeof(GuidHelper)).Info("DeviceGuid is empty");

					g = Guid.NewGuid().ToString();

					Log.For(typeof (CommunicationService))
						.Info($"Set new guid: {g} for the device");

					serviceManager.SetHklmKey(
						@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
						"TalleRexDeviceGuid",
						g,
						Microsoft.Win32.RegistryValueKind.Unknown
						);

					// Reading the value back makes sure an id that was not stored is never cached
					// or returned, so later calls cannot see a different id.
					if (string.IsNullOrEmpty(serviceManager.GetHklmKey(
						@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
						"TalleRexDeviceGuid")?.ToString()))
					{
						throw new Exception("Can not set device guid to registry. Please try again later.");
					}
				}

				// new Guid throws FormatException when the stored text is not a GUID; the catch
				// logs it and rethrows.
				serviceManager.SetCachedDeviceGuid(new Guid(g));
				return new Guid(g);
			}
			catch (Exception ex)
			{
				Log.For(typeof(GuidHelper)).Error("Error DeviceGuid", ex);
				throw;
			}
		}

		public static Guid GetUserGuid()
		{
			try
			{
				Log.For(typeof (GuidHelper)).Info("GetUserGuid");

				var guid = RegistryHelper.GetHkcuKey(
					@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
					"DeviceGuid")?.ToString();
				
				// Unlike the device id, this value is not cached, and the write below is not read
				// back.
				if (string.IsNullOrEmpty(guid))
				{
					Log.For(typeof(GuidHelper)).Info("UserGuid is empty");

					guid = Guid.NewGuid().ToString();

					Log.For(typeof(CommunicationService))
						.Info($"Set new guid: {guid} for the user of device");

					RegistryHelper.SetHkcuKey(
						@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
						"DeviceGuid",
						guid
						);
				}

				return new Guid(guid);
			}
			catch (Exception ex)
			{
				Log.For(typeof(GuidHelper)).Error("Error UserGuid", ex);
				throw;
			}
		}
	}
}
