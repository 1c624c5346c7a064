/*
 * Applies an organization's screen saver settings to the current user. When they are enabled, it
 * writes the active flag and saver file under HKCU, and the timeout and secure flag as policy
 * values under HKEY_USERS for the current user's SID. When they are disabled, it deletes those
 * policy values and the saver file. Policy writes go through the service manager and are skipped
 * when none is available. Afterwards the per-user system parameters are refreshed twice, five
 * seconds apart; any exception is logged and the completion message is still written.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Providers.WinAgent;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    public static class ScreenSaverHelper
    {
        public static void ApplyScreenSaverSettings(OrganizationDeviceSettings settings)
        {
            Log.For(typeof(ScreenSaverHelper)).Info("Apply Screen Saver Settings...");
            Log.For(typeof(ScreenSaverHelper)).Info($"Screen Saver Enabled: {settings.ScreenSaverEnabled}, Screen Saver: {settings.ScreenSaver}, " +
                $"Screen Saver Time Out: {settings.ScreenSaverTimeOut}, IsSecure: {settings.ScreenSaverIsSecure}");

            try
            {
                IServiceManager serviceManager = AppHelper.GetServiceManager();
                // Policy values are addressed under HKEY_USERS by this SID, so a missing SID stops
                // before any change is made.
                SecurityIdentifier sid = WindowsIdentity.GetCurrent().User;
                Log.For(typeof(ScreenSaverHelper)).Info($"SID: {sid}.");

                if (sid == null)
                {
                    Log.For(typeof(ScreenSaverHelper)).Info("SID equals null.");
                    return;
                }

                if (settings.ScreenSaverEnabled)
                {
                    // The timeout is configured in minutes and stored in seconds: 10 becomes 600.
                    var screenSaverTimeOutInSeconds = settings.ScreenSaverTimeOut * 60;

                    // The disabled branch leaves this flag unchanged and removes only the saver
                    // file and the policy values.
                    RegistryHelper.SetHkcuKey(@"Control Panel\Desktop", "ScreenSaveActive", @"1");
                    if (serviceManager != null) serviceManager.SetHkeyUsersKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop", "ScreenSaveTimeOut", screenSaverTimeOutInSeconds.ToString(), sid.ToString());
                    if (serviceManager != null) serviceManager.SetHkeyUsersKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop", "ScreenSaverIsSecure", settings.ScreenSaverIsSecure ? "1" : "0", sid.ToString());
                    // Runs after the policy writes; an unknown enum value throws, the catch logs
                    // it, and the earlier writes stay in place with no refresh.
                    SetScreenSaverType(settings.ScreenSaver);
                }
                else
                {
                    if (serviceManager != null) serviceManager.DeleteHkeyUsersKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop", "ScreenSaverIsSecure", sid.ToString());
                    if (serviceManager != null) serviceManager.DeleteHkeyUsersKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop", "ScreenSaveTimeOut", sid.ToString());
                    RegistryHelper.DeleteHkcuValue(@"Control Panel\Desktop", "SCRNSAVE.EXE");
                }

                // The refresh runs twice with a five-second pause between the runs, blocking the
                // calling thread for that time.
                UpdateUserParameters();
                Thread.Sleep(5000);
                UpdateUserParameters();
            }
            catch (Exception ex)
            {
                Log.For(typeof(ScreenSaverHelper)).Error(ex.Message, ex);
            }

            Log.For(typeof(ScreenSaverHelper)).Info("Screen Saver Settings Applied.");
        }

        private static void UpdateUserParameters()
        {
            Log.For(typeof(ScreenSaverHelper)).Info("Updating user parameters...");

            const bool createNoWindow = true;
            const bool useShellExecute = false;
            const bool redirectStandardOutput = true;

            // Calls UpdatePerUserSystemParameters from user32.dll through rundll32 in a hidden
            // cmd, so the changed desktop values are reloaded for the user.
            ProcessHelper.StartProcess("cmd.exe", "/C RUNDLL32.EXE user32.dll, UpdatePerUserSystemParameters",
                ProcessWindowStyle.Hidden, createNoWindow, useShellExecute, redirectStandardOutput);

            Log.For(typeof(ScreenSaverHelper)).Info("User parameters updated.");
        }

        private static void SetScreenSaverType(ScreenSaver screenSaver)
        {
            Log.For(typeof(ScreenSaverHelper)).Info("Set Screen Saver type...");

            // Stays empty for None, so that case only deletes the value and nothing is written
            // below.
            var fileName = string.Empty;

            switch (screenSaver)
            {
                case ScreenSaver.None:
                    RegistryHelper.DeleteHkcuValue(@"Control Panel\Desktop", "SCRNSAVE.EXE");
                    break;
                case ScreenSaver.Text3D:
                    // Each saver maps to a .scr file in the system directory, e.g. Bubbles gives
                    // <system directory>\Bubbles.scr.
                    fileName = $@"{Environment.SystemDirectory}\{"ssText3d.scr"}";
                    break;
                case ScreenSaver.Blank:
                    fileName =$@"{Environment.SystemDirectory}\{"scrnsave.scr"}";
                    break;
                case ScreenSaver.Bubbles:
                    fileName = $@"{Environment.SystemDirectory}\{"Bubbles.scr"}";
                    break;
                case ScreenSaver.Mystify:
                    fileName = $@"{Environment.SystemDirectory}\{"Mystify.scr"}";
                    break;
                case ScreenSaver.Photos:
                    fileName = $@"{Environment.SystemDirectory}\{"PhotoScreensaver.scr"}";
                    break;
                case ScreenSaver.Ribbons:
                    fileName = $@"{Environment.SystemDirectory}\{"Ribbons.scr"}";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(screenSaver), screenSaver, null);
            }

            Log.For(typeof(ScreenSaverHelper)).Info($"Screen Saver File: {fileName}");

            if (!string.IsNullOrEmpty(fileName))
            {
                RegistryHelper.SetHkcuKey(@"Control Panel\Desktop", "SCRNSAVE.EXE", fileName);
            }

            Log.For(typeof(ScreenSaverHelper)).Info("Screen Saver Type setted");
        }
    }
}
