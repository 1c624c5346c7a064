namespace TalleRex.Desktop.Agent.Common.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Helpers;
    using Interfaces;
    using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
    using TalleRex.Providers.WinAgent;

    /// <summary>
    /// Installs, looks up and removes the ScreenConnect client; every public entry point logs and
    /// swallows its own exceptions instead of throwing.
    /// </summary>
    public static class ScreenConnectIntegration
    {
        private const string CmdFileName = "cmd.exe";

        /// <summary>
        /// Returns the new client id, or null when settings are incomplete, no unique id can be
        /// built, or any step throws.
        /// </summary>
        private static string InstallClient()
        {
            Log.For(typeof(ScreenConnectIntegration)).Info("Installing screenconnect client...");
            try
            {
                // Any existing client is uninstalled first so the fresh MSI does not install
                // alongside an old one.
                RemoveScreenConnect();
                var settings = ApiHelper.GetFromApi<OrganizationDeviceSettings>(
                        "/api/device/getdevicesettingsbyguid",
                        false);

                // All three of URL, user name and password are required; if any is null or empty
                // nothing is installed and null is returned.
                if (string.IsNullOrEmpty(settings.ScreenConnectUrl) ||
                    string.IsNullOrEmpty(settings.ScreenConnectUserName) ||
                    string.IsNullOrEmpty(settings.ScreenConnectPassword))
                {
                    Log.For(typeof(ScreenConnectIntegration)).Info("ScreenConnect settings wrong.");
                    return null;
                }

                var schostinterface = new SCHostInterface(settings.ScreenConnectUrl, settings.ScreenConnectUserName, settings.ScreenConnectPassword);
                var org = ApiHelper.GetFromApi<string>("/api/device/getorganizationidbydeviceguid", false);
                var clientId = BuildClientId(org, schostinterface);
                // Null here also covers a failed session lookup, so no install runs against a host
                // whose sessions could not be read.
                if (string.IsNullOrEmpty(clientId))
                {
                    Log.For(typeof(ScreenConnectIntegration)).Info("Client id is null or empty.");
                    return null;
                }

                var clientMsi = schostinterface.createAccessSessionMSI(clientId, new[] { org });
                // The MSI is written to a fixed temp file name, so each install overwrites the
                // previous download.
                var tempPath = Path.GetTempPath() + "\\ScreenConnectClient.msi";
                Log.For(typeof(ScreenConnectIntegration)).Info($"Create file by path {tempPath}.");
                File.WriteAllBytes(tempPath, clientMsi);

                var service = AppHelper.GetServiceManager();
                var arguments = $"/C msiexec /i \"{tempPath}\" /quiet";
                Log.For(typeof(ScreenConnectIntegration)).Info("Start install process.");
                // The install waits for msiexec to exit so the client id is recorded only after
                // installation has run; with no service manager both steps are skipped but the id
                // is still returned.
                service?.StartAndWaitProcess(CmdFileName, arguments, System.Diagnostics.ProcessWindowStyle.Hidden, true, false, true);

                Log.For(typeof(ScreenConnectIntegration)).Info("Set screenconnect client id in registry.");
                service?.SetScreenConnectClientId(clientId);

                return clientId;
            }
            catch (Exception ex)
            {
                Log.For(typeof(ScreenConnectIntegration)).Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the stored client id, installing the client only when no id is stored and the
        /// enabled flag is set; returns an empty string on failure.
        /// </summary>
        public static string GetScreenConnectID()
        {
            Log.For(typeof(ScreenConnectIntegration)).Info("Get screenconnect client id...");
            try
            {
                var serviceManager = AppHelper.GetServiceManager();
                var clientId = serviceManager?.GetScreenConnectClientId();
                Log.For(typeof(ScreenConnectIntegration)).Info($"Screenconnect client id: {clientId}.");
                // A missing value converts to false, so installation stays off unless the flag is
                // explicitly present and true.
                var isScreenConnectEnabled = Convert.ToBoolean(
                        serviceManager?.GetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
                            "ScreenConnectIntegrationEnabled"));
                Log.For(typeof(ScreenConnectIntegration)).Info($"Screenconnect enabled: {isScreenConnectEnabled}.");
                if (string.IsNullOrEmpty(clientId) && isScreenConnectEnabled)
                {
                    clientId = InstallClient();
                }

                return clientId;
            }
            catch (Exception ex)
            {
                Log.For(typeof(ScreenConnectIntegration)).Error(ex.Message, ex);

                return string.Empty;
            }
        }

        public static void RemoveScreenConnect()
        {
            try
            {
                Log.For(typeof(ScreenConnectIntegration)).Info("Try to remove ScreenConnect...");
                // The native uninstall hive is searched first and the 32-bit Wow6432Node hive only
                // as a fallback; if neither has an entry nothing is changed.
                var uninstallString = RegistryHelper.GetUninstallStringOfApplication(
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                        "ScreenConnect".ToLower());

                if (string.IsNullOrEmpty(uninstallString))
                {
                    uninstallString = RegistryHelper.GetUninstallStringOfApplication(
                       @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                       "ScreenConnect".ToLower());
                }

                if (string.IsNullOrEmpty(uninstallString))
                {
                    return;
                }

                var arguments = $"/C {uninstallString} /quiet";
                var service = AppHelper.GetServiceManager();
                // Unlike the install, this does not wait for the uninstaller, so the registry
                // value below is cleared while removal may still be running.
                service?.StartProcess(
                    CmdFileName,
                    arguments,
                    System.Diagnostics.ProcessWindowStyle.Hidden,
                    "runas",
                    true);

                service?.SetHkcuKey(
                        @"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters",
                        "TalleRexID",
                        string.Empty);
                Log.For(typeof(ScreenConnectIntegration)).Info("ScreenConnect removed successfully.");
            }
            catch (Exception ex)
            {
                Log.For(typeof(ScreenConnectIntegration)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds "{organization}-{machine}" and appends -2, -3 and so on until the name is not
        /// taken; for example, if "42-PC1" and "42-PC1-2" exist, the result is "42-PC1-3".
        /// </summary>
        private static string BuildClientId(string organizationId, SCHostInterface scHostInterface)
        {
            Log.For(typeof(ScreenConnectIntegration)).Info($"Building client id from {organizationId} organization...");
            try
            {
                var machineName = Environment.MachineName;
                var baseClientId = $"{organizationId}-{machineName}";
                var newClientId = baseClientId;
                Log.For(typeof(ScreenConnectIntegration)).Info($"Client id: {newClientId}");
                var screenConnectSessions = GetScreenConnectSessions(scHostInterface);
                // Null means the session list could not be read; returning null avoids choosing a
                // name that might collide.
                if (screenConnectSessions == null)
                {
                    Log.For(typeof(ScreenConnectIntegration)).Info("Screenconnect sessions is null.");
                    return null;
                }

                var counter = 2;
                while (screenConnectSessions.ContainsKey(newClientId))
                {
                    Log.For(typeof(ScreenConnectIntegration)).Info($"Client id {newClientId} already exist.");
                    newClientId = $"{baseClientId}-{counter}";
                    Log.For(typeof(ScreenConnectIntegration)).Info($"New Client id: {newClientId}");
                    counter++;
                }

                Log.For(typeof(ScreenConnectIntegration)).Info($"Result Client id: {newClientId}");
                return newClientId;
            }
            catch (Exception ex)
            {
                Log.For(typeof(ScreenConnectIntegration)).Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Flattens the sessions of every category into one map keyed by name; for a name that
        /// appears more than once, the first session seen is kept. Returns null on failure.
        /// </summary>
        private static Dictionary<string, SCHostSession> GetScreenConnectSessions(SCHostInterface scHostInterface)
        {
            Log.For(typeof(ScreenConnectIntegration)).Info("Get screenconnect sessions...");
            try
            {
                var categories = scHostInterface.access;
                var sessionsList = new Dictionary<string, SCHostSession>();
                foreach (var category in categories)
                {
                    foreach (var session in category.sessions)
                    {
                        // The same session name can occur in several categories, and
                        // Dictionary.Add would throw on a duplicate key.
                        if (!sessionsList.ContainsKey(session.name))
                        {
                            sessionsList.Add(session.name, session);
                        }
                    }
                }

                Log.For(typeof(ScreenConnectIntegration)).Info("Screenconnect sessions obtained.");
                return sessionsList;
            }
            catch (Exception ex)
            {
                Log.For(typeof(ScreenConnectIntegration)).Error(ex.Message, ex);
                return null;
            }
        }
    }
}
