/*
 * Adds or removes a drive root as an Office trusted location for the current user, under Word and
 * Excel keys for two Office version paths. Each method walks the fixed RegistryKeys list, skips
 * paths that don't exist, and matches existing locations by their Path value. Errors are logged
 * per key and again overall, so neither method throws and one failing key doesn't stop the others.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class OfficeTrustedLocationsService : Singleton<OfficeTrustedLocationsService>
    {
        /// <summary>
        /// Office trusted locations registry keys
        /// </summary>
        private readonly static string[] RegistryKeys = new string[]
        {
            @"Software\Microsoft\Office\16.0\Word\Security\Trusted Locations",
            @"Software\Microsoft\Office\16.0\Excel\Security\Trusted Locations",
            @"Software\Microsoft\Office\15.0\Word\Security\Trusted Locations",
            @"Software\Microsoft\Office\15.0\Excel\Security\Trusted Locations"
        };

        private OfficeTrustedLocationsService()
        {
        }

        public void AddDriveLetter(string drive)
        {
            try
            {
                // The drive is expected as a bare letter: "E" gives "E:\", while "E:" would give
                // "E::\".
                var path = drive + @":\";

                Log.Info("AddDriveLetter: path - " + path);

                foreach (var registryPath in RegistryKeys)
                {
                    try
                    {
                        // Opened writable under HKEY_CURRENT_USER; a null result means that Office
                        // path is absent and is skipped.
                        using(var registryKey = Registry.CurrentUser.OpenSubKey(registryPath, true))
                        {
                            if (registryKey != null)
                            {
                                var subKeyNames = registryKey.GetSubKeyNames();
                                // The comparison is exact and case-sensitive, so "e:\" won't match
                                // an existing "E:\" entry and a second location would be created.
                                var driveRegistryKey = subKeyNames.Any(o => registryKey.OpenSubKey(o).GetValue("Path")?.ToString() == path);
                                if (!driveRegistryKey)
                                {
                                    var defaultName = "Location";
                                    var keyIndex = 0;
                                    // Picks the first unused LocationN name, e.g. with Location0
                                    // and Location1 present the new key becomes Location2.
                                    while (subKeyNames.Contains(defaultName + keyIndex))
                                    {
                                        keyIndex++;
                                    }

                                    using(var driveKey = registryKey.CreateSubKey(defaultName + keyIndex))
                                    {
                                        driveKey.SetValue("Path", path);
                                        driveKey.SetValue("Description", "");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure and moves on to the next registry path.
                        Log.Error(ex, "AddDriveLetter: key - " + registryPath + ", drive - " + drive);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "AddDriveLetter: drive - " + drive);
            }
        }

        public void RemoveDriveLetter(string drive)
        {
            try
            {
                var path = drive + @":\";

                Log.Info("RemoveDriveLetter: path - " + path);

                foreach (var registryPath in RegistryKeys)
                {
                    try
                    {
                        using (var registryKey = Registry.CurrentUser.OpenSubKey(registryPath, true))
                        {
                            if (registryKey != null)
                            {
                                // Only the first subkey whose Path matches is deleted; any further
                                // entries with the same Path stay.
                                var driveRegistryKeyName = registryKey
                                    .GetSubKeyNames()
                                    .FirstOrDefault(o => registryKey.OpenSubKey(o).GetValue("Path")?.ToString() == path);
                                if (driveRegistryKeyName != null)
                                {
                                    // Passing false means a subkey that has vanished meanwhile
                                    // does not throw.
                                    registryKey.DeleteSubKey(driveRegistryKeyName, false);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "RemoveDriveLetter: key - " + registryPath + ", drive - " + drive);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RemoveDriveLetter: drive - " + drive);
            }
        }
    }
}
