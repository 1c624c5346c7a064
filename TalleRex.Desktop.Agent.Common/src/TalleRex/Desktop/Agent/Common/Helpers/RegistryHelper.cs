using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
	/// <summary>
	/// Reads and writes values in HKLM, HKCU and HKEY_USERS; most setters log and swallow their own
	/// errors.
	/// </summary>
	public static  class RegistryHelper
	{
	    public static bool IsApplicationExistInRegistry(string registryPath)
		{
			RegistryKey localmachine = Microsoft.Win32.Registry.LocalMachine;
			RegistryKey uninstallkey = localmachine.OpenSubKey(registryPath);
			if (uninstallkey != null)
			{
				// Each subkey is assumed to open; OpenSubKey returning null here would throw
				// NullReferenceException.
				string[] displaynames = uninstallkey.GetSubKeyNames();
				foreach (string key in displaynames)
				{
					RegistryKey subkey = uninstallkey.OpenSubKey(key);
					object myvalue = subkey.GetValue("DisplayName");
				    // The match on the display name is exact and case-sensitive, and registryPath
				    // only selects which uninstall list is searched.
				    if (myvalue != null && myvalue.ToString() == "TalleRex Desktop Agent")
				    {
				        return true;
				    }
				}
			}

		    return false;
		}

		public static string GetUninstallStringOfApplication(string registryPath, string partOfApplicationName)
		{
			RegistryKey localmachine = Microsoft.Win32.Registry.LocalMachine;
			RegistryKey uninstallkey = localmachine.OpenSubKey(registryPath);
			if (uninstallkey != null)
			{
				string[] displaynames = uninstallkey.GetSubKeyNames();
				foreach (string key in displaynames)
				{
					RegistryKey subkey = uninstallkey.OpenSubKey(key);
					object myvalue = subkey.GetValue("DisplayName");
					// Only the display name is lowercased, so partOfApplicationName must be passed
					// in lowercase to match. The first match wins, and a missing UninstallString
					// value throws.
					if ((myvalue != null) && (myvalue.ToString().ToLower().Contains(partOfApplicationName)))
					{
						return subkey.GetValue("UninstallString").ToString();
					}
				}
			}
			return null;
		}

		public static void SetHkcuKey(string subkeyName, string key, object value)
		{
			Log.For(typeof(RegistryHelper)).Info($"Try to set to the key: {key} value: {value} by path HKCU\\{subkeyName}");
			var subkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkeyName, true);

			// A missing subkey is created and then reopened for writing, because CreateSubKey's
			// return value is not kept.
			if (subkey == null)
			{
				Log.For(typeof(RegistryHelper)).Error("Subkey is null.");
				Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subkeyName);

				subkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subkeyName, true);
			}

			subkey.SetValue(key, value);
			Log.For(typeof(RegistryHelper)).Info("Set registry completed succesfully.");
		}

	    public static void SetHklmKey(string subkeyName, string key, object value, RegistryValueKind registryValueKind = RegistryValueKind.Unknown)
	    {
	        Log.For(typeof (RegistryHelper)).Info($"Try to set to the key: {key} value: {value} by path HKLM\\{subkeyName}");
	        var subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkeyName, true);

	        if (subkey == null)
	        {
	            Log.For(typeof(RegistryHelper)).Error("Subkey is null.");
	            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(subkeyName);

	            subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkeyName, true);
	        }

	        // Unknown means no kind was given, so SetValue infers the kind from the value's
	        // runtime type.
	        if (registryValueKind == RegistryValueKind.Unknown)
	        {
	            subkey.SetValue(key, value);
	        }
	        else
	        {
	            subkey.SetValue(key, value, registryValueKind);
	        }

	        Log.For(typeof (RegistryHelper)).Info("Set registry completed succesfully.");
	    }

		public static object GetHkcuKey(string subkeyName, string key)
		{
			Log.For(typeof(RegistryHelper)).Info($"Try to get key: {key} by path HKCU\\{subkeyName}");
			// Opening the registry key
			RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;

			// The key is opened writable even for a read, so access rights for writing are needed
			// just to read.
			RegistryKey subkey = rk.OpenSubKey(subkeyName, true);

			// If the RegistrySubKey doesn't exist -> (null)
			return subkey?.GetValue(key);
		}

        public static object GetHklmKey(string subkeyName, string key)
		{
			Log.For(typeof(RegistryHelper)).Info($"Try to get key: {key} by path HKLM\\{subkeyName}");
			// Opening the registry key
			RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;

			RegistryKey subkey = rk.OpenSubKey(subkeyName, true);

			// If the RegistrySubKey doesn't exist -> (null)
			return subkey?.GetValue(key);
		}

		public static void RepairRegistry()
		{
			try
			{
				// BaseDirectory ends with a separator, so the .reg file is looked up next to the
				// executable.
				string sPath = AppDomain.CurrentDomain.BaseDirectory + "SetupWebDAVSetting.reg";
				Log.For(typeof(RegistryHelper)).Info($"Repairing settings from {sPath}...");
				var info = new ProcessStartInfo
				{
					FileName = "regedit.exe",
					Verb = Environment.OSVersion.Version.Major >= 6 ? "runas" : "",
					Arguments = "/s \"" + sPath + "\"",
					UseShellExecute = true,
					WindowStyle = ProcessWindowStyle.Hidden,
				};
				// Success is logged as soon as regedit starts; the import's own result is not
				// awaited or checked.
				Process.Start(info);

				Log.For(typeof(RegistryHelper)).Info("Settings repaired.");
			}
			catch (Exception e)
			{
				Log.For(typeof(RegistryHelper)).Error(e.Message, e);
			}
		}

		public static string GetScreenConnectClientId()
		{
			Log.For(typeof(RegistryHelper)).Info("Get Screen connect client id from registry...");
			try
			{
				var rk = Microsoft.Win32.Registry.LocalMachine;

				var subkey = rk.OpenSubKey(@"SYSTEM\CurrentControlSet\\Services", false);

				string clientId = "";

				if (subkey == null)
				{
					Log.For(typeof(RegistryHelper)).Info($"HKLM\\{@"SYSTEM\CurrentControlSet\\Services"} key is null.");
				}
				else
				{
					var keys = subkey.GetSubKeyNames();

					foreach (var s in keys)
					{
						// Every service whose name contains ScreenConnect is checked, and the last
						// one with a value wins; one without the value resets clientId to null.
						if (s.Contains("ScreenConnect"))
						{
							Log.For(typeof(RegistryHelper)).Info($"HKLM\\{@"SYSTEM\CurrentControlSet\\Services"} key contains {"ScreenConnect"}");

							var screenSubkey = subkey.OpenSubKey(s);

							if (screenSubkey == null)
							{
								Log.For(typeof(RegistryHelper)).Info($"HKLM\\{@"SYSTEM\CurrentControlSet\\Services"}\\{"ScreenConnect"} is null");
							}
							else
							{
								clientId = screenSubkey.GetValue("TalleRexID")?.ToString();
							}
						}
					}
				}

				Log.For(typeof(RegistryHelper)).Info($"Screen connect client id: {clientId}");

				if (!string.IsNullOrEmpty(clientId))
				{
					return clientId;
				}

				// The fallback reads from HKCU, the location SetScreenConnectClientId also writes.
				// If the value is missing, ToString throws and the method returns null.
				clientId = GetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters", "TalleRexID").ToString();

				Log.For(typeof(RegistryHelper)).Info($"Screen connect client id: {clientId}");

				return clientId;
			}
			catch (Exception e)
			{
				Log.For(typeof(RegistryHelper)).Error(e.Message, e);
				return null;
			}
		}

		public static void SetScreenConnectClientId(string id)
		{
			Log.For(typeof(RegistryHelper)).Info($"Set screen connect client id: {id}...");
			try
			{
				var rk = Microsoft.Win32.Registry.LocalMachine;

				// Writable access to the HKLM Services key needs administrator rights; without
				// them the exception skips the HKCU copy too.
				var subkey = rk.OpenSubKey(@"SYSTEM\CurrentControlSet\\Services", true);

				if (subkey == null)
				{
					Log.For(typeof(RegistryHelper)).Info($"HKLM\\{@"SYSTEM\CurrentControlSet\\Services"} key is null.");
				}
				else
				{
					var keys = subkey.GetSubKeyNames();

					foreach (var s in keys)
					{
						if (s.Contains("ScreenConnect"))
						{
							Log.For(typeof(RegistryHelper)).Info($"HKLM\\{@"SYSTEM\CurrentControlSet\\Services"} key contains {"ScreenConnect"}");

							var screenSubkey = subkey.OpenSubKey(s, true);

							if (screenSubkey == null)
							{
								Log.For(typeof(RegistryHelper)).Info($"HKLM\\{@"SYSTEM\CurrentControlSet\\Services"}\\{"ScreenConnect"} is null");
							}
							else
							{
								screenSubkey.SetValue("TalleRexID", id);
							}
						}
					}
				}

				// The id is also copied into HKCU so GetScreenConnectClientId can still find it
				// when no ScreenConnect service entry exists.
				SetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters", "TalleRexID", id);
			}
			catch (Exception e)
			{
				Log.For(typeof(RegistryHelper)).Error(e.Message, e);
			}

			Log.For(typeof(RegistryHelper)).Info("Screen connect client id setted.");
		}

	    public static void DeleteHkcuValue(string keyName, string value)
	    {
	        Log.For(typeof (RegistryHelper)).Info($"Delete HKCU Value: {value} by Path: {keyName}...");
	        try
	        {
	            // Opening the registry key
	            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;

	            RegistryKey subkey = rk.OpenSubKey(keyName, true);

	            // DeleteValue throws for a missing value. That error is only logged, and "Value
	            // deleted." is logged whatever happened.
	            subkey?.DeleteValue(value);
            }
	        catch (Exception e)
	        {
	            Log.For(typeof (RegistryHelper)).Error(e.Message, e);
	        }

	        Log.For(typeof (RegistryHelper)).Info("Value deleted.");
	    }

		public static void SetHkeyUsersKey(string subkeyName, string key, object value, string userSid)
		{
			// HKEY_USERS is keyed by SID, so the path becomes "<sid>\subkey"; unlike SetHkcuKey, a
			// missing subkey is not created here.
			subkeyName = $@"{userSid}\{subkeyName}";

			Log.For(typeof(RegistryHelper)).Info($"Try to set to the key: {key} value: {value} by path HKEY_USERS\\{subkeyName}");

			try
			{
				RegistryKey rk = Microsoft.Win32.Registry.Users;
				var subkey = rk.OpenSubKey(subkeyName, true);

				if (subkey == null)
				{
					Log.For(typeof(RegistryHelper)).Error("Subkey is null.");
					return;
				}

				subkey.SetValue(key, value);
			}
			catch (Exception e)
			{
				Log.For(typeof(RegistryHelper)).Error(e.Message, e);
			}

			Log.For(typeof(RegistryHelper)).Info("Set registry completed succesfully.");
		}

		public static void DeleteHkeyUsersKey(string keyName, string value, string userSid)
		{
			keyName = $@"{userSid}\{keyName}";

			Log.For(typeof(RegistryHelper)).Info($"Delete HKEY_Users Value: {value} by Path: {keyName}...");
			try
			{
				// Opening the registry key
				RegistryKey rk = Microsoft.Win32.Registry.Users;

				RegistryKey subkey = rk.OpenSubKey(keyName, true);

				subkey?.DeleteValue(value);
			}
			catch (Exception e)
			{
				Log.For(typeof(RegistryHelper)).Error(e.Message, e);
			}

			Log.For(typeof(RegistryHelper)).Info("Value deleted.");
		}
    }
}
