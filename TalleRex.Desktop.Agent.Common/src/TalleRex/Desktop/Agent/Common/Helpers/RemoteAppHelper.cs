/*
 * Connects the current user to a RemoteApp workspace feed, removes it again, and places or deletes
 * a shortcut on the common desktop. SetUpConnection reads a stored credential and takes the domain
 * after '@' in its user name. It resolves the feed URL from a DNS TXT lookup run through cmd. When
 * no feed under HKCU\SOFTWARE\Microsoft\Workspaces\Feeds already has that URL, it writes the URL
 * into the bundled .wcx file, stores a domain credential for the URL's host and runs the silent
 * workspace setup. RemoveConnection resolves the same URL and uses the matching feed key to find
 * the folders and registry tree to delete. Both public methods catch and log every exception, so
 * callers see no failures.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using CredentialManagement;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Exceptions.Helpers;
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Providers.WinAgent;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    public class RemoteAppHelper
    {
        private const string CmdFileName = "cmd.exe";
        /// <summary>
        /// Argument prefix for cmd; GetConnectionUrl appends the domain, so for domain example.com
        /// the command becomes nslookup -q=TXT _msradc.example.com.
        /// </summary>
        private const string CmdNsLookupCommand = @"/C nslookup -q=TXT _msradc.";
        /// <summary>
        /// The trailing space is needed because CreateConnection appends the quoted .wcx path
        /// directly after it.
        /// </summary>
        private const string SetUpRemoteAppConnectionCommand = @"/C rundll32.exe tsworkspace,WorkspaceSilentSetup ";
        /// <summary>
        /// Marker searched for in the nslookup output; the feed URL is taken from the first quoted
        /// string that follows it.
        /// </summary>
        private const string TextString = "text";

        private const string DefaultFeedTagName = "defaultFeed";
        private const string UrlAttributeName = "url";
        private const string RegistryUrlValueName = "Url";
        private const string RegistryStartMenuRootValueName = "StartMenuRoot";
        private const string RegistryWorkspaceFolderValueName = "WorkspaceFolder";

        /// <summary>
        /// Process options shared by every cmd launch in this class: no window, no shell, and
        /// standard output captured so the lookup result can be parsed.
        /// </summary>
        private const bool CreateNoWindow = true;
        private const bool UseShellExecute = false;
        private const bool RedirectStandardOutput = true;

        #region Set Up Connection

        /// <summary>
        /// Set up remote app connection
        /// </summary>
        public static void SetUpConnection()
        {
            try
            {
                Log.For(typeof(RemoteAppHelper)).Info("Set up connection...");
                IServiceManager serviceManager = AppHelper.GetServiceManager();

                // Feature switch read through the service manager; a missing service manager
                // yields null, which Convert.ToBoolean turns into false, so setup is skipped as if
                // disabled.
                if (!Convert.ToBoolean(serviceManager?.GetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters", "RemoteAppEnabled")))
                {
                    Log.For(typeof(RemoteAppHelper)).Info("RemoteApp folder disabled.");
                    return;
                }

                var crdentialService = new CredentialService();
                Credential credentials = crdentialService.Get("SyteraMapDriveClient");
                // The user name is expected as user@domain; without an '@' the index 1 lookup
                // throws and the outer catch logs it, ending setup.
                string connectionUrl = GetConnectionUrl(credentials.Username.Split('@')[1]);
                // Setup runs only for a URL not yet registered as a feed; the URL is written into
                // the .wcx file and the credential stored before CreateConnection hands that file
                // to the silent setup.
                if (!IsConnectionCreated(connectionUrl))
                {
                    AddConnectionUrlToWcxFile(connectionUrl);
                    CreateCredentials(connectionUrl, credentials);
                    CreateConnection();
                }                

                // Name of the shortcut placed on an earlier run; an unset value falls back to the
                // default so the old shortcut can still be removed before a new one is made.
                object remoteAppFolderName = RegistryHelper.GetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters", "RemoteAppFolderName");
                if (string.IsNullOrEmpty((string)remoteAppFolderName))
                {
                    remoteAppFolderName = "Sytera";
                }

                // Null when the name contains characters not allowed in file names, in which case
                // the deletion below is skipped.
                string shortcutPath = GetDesktopShortcutPath(remoteAppFolderName);

                if (serviceManager != null && shortcutPath != null)
                {
                    serviceManager.DeleteFile(shortcutPath);
                }

                // StartMenuRoot of the matching feed, passed as the first argument to
                // CreateShortcut; null if no feed has this URL.
                string iconUrl = GetFeedValue(connectionUrl, RegistryStartMenuRootValueName);

                // Folder name currently configured for the device comes from the API; an empty
                // value falls back to the same default used above.
                string app = ApiHelper.GetFromApi<OrganizationDeviceSettings>("/api/device/getdevicesettingsbyguid", false).RemoteAppFolderName;
                if(string.IsNullOrEmpty(app))
                {
                    app = "Sytera";
                }
                string targetPath = GetDesktopShortcutPath(app);
                // Unlike the deletion path, an invalid configured name is an error; the catch logs
                // it and setup ends before the shortcut or the registry name is written.
                if (targetPath == null)
                {
                    throw new ArgumentException("Remote app folder name contains invalid characters.");
                }
                string iconPath = AppDomain.CurrentDomain.BaseDirectory + "TalleRex.ico";

                if (serviceManager != null)
                {
                    serviceManager.CreateShortcut(iconUrl, targetPath, iconPath, null, null, null, null);
                }
                // Records the name actually used, so the next setup or RemoveConnection deletes
                // this shortcut even if the configured name changes later.
                RegistryHelper.SetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters", "RemoteAppFolderName", app);

                Log.For(typeof(RemoteAppHelper)).Info("Connection created successfully.");
            }
            catch (Exception ex)
            {
                Log.For(typeof(RemoteAppHelper)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Remove remote app connection
        /// </summary>
        public static void RemoveConnection()
        {
            try
            {
                Log.For(typeof(RemoteAppHelper)).Info("Remove connection...");

                var crdentialService = new CredentialService();
                var credentials = crdentialService.Get("SyteraMapDriveClient");
                string connectionUrl = GetConnectionUrl(credentials.Username.Split('@')[1]);
                // Both folder paths are read from the feed key before RemoveConnectionRegistry
                // deletes it; reversing that order would leave them null.
                string cachePath = GetFeedValue(connectionUrl, RegistryStartMenuRootValueName);
                string appPath = GetFeedValue(connectionUrl, RegistryWorkspaceFolderValueName);

                IServiceManager serviceManager = AppHelper.GetServiceManager();
                object remoteAppFolderName = RegistryHelper.GetHkcuKey(@"SYSTEM\\CurrentControlSet\\Services\\WebClient\\Parameters", "RemoteAppFolderName");
                // There is no default name here: an unset value formats as an empty string, giving
                // a path that ends in \.lnk.
                string shortcutPath = GetDesktopShortcutPath(remoteAppFolderName);

                FileHelper.DeleteDirectory(cachePath);
                FileHelper.DeleteDirectory(appPath);

                Log.For(typeof(RemoteAppHelper)).Info($"Delete {shortcutPath} file.");
                if (serviceManager != null && shortcutPath != null) serviceManager.DeleteFile(shortcutPath);
                Log.For(typeof(RemoteAppHelper)).Info("File deleted.");

                RemoveConnectionRegistry(connectionUrl);

                Log.For(typeof(RemoteAppHelper)).Info("Connection removed successfully.");
            }
            catch (Exception ex)
            {
                Log.For(typeof(RemoteAppHelper)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Get connection url
        /// </summary>
        /// <param name="domainName">Domain name</param>
        /// <returns>Returns connection url</returns>
        private static string GetConnectionUrl(string domainName)
        {
            Log.For(typeof(RemoteAppHelper)).Info("Get connection url...");

            // The command is built before validation, but the process is started only after the
            // domain passes the check.
            string stringToExecute = CmdNsLookupCommand + domainName;

            try
            {
                // Allows only letters, digits, dots and hyphens, so no other characters reach the
                // cmd command line; a null or empty domain skips the check.
                if (!string.IsNullOrEmpty(domainName) && !Regex.IsMatch(domainName, @"^[A-Za-z0-9.-]+$"))
                {
                    throw new ArgumentException("Domain name contains invalid characters.");
                }

                string output = ProcessHelper.StartProcess(CmdFileName, stringToExecute, ProcessWindowStyle.Hidden, CreateNoWindow, UseShellExecute, RedirectStandardOutput);
                string apiAddress = ParseNsLookupOutput(output);

                if (string.IsNullOrEmpty(apiAddress))
                {
                    throw new NullReferenceException("Api address is null or empty.");
                }

                return apiAddress;
            }
            catch (Exception ex)
            {
                // Every failure, including the validation and empty-result cases, is rethrown as
                // RemoteAppHelperException with the original as inner exception.
                throw new RemoteAppHelperException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Takes an object because callers pass raw registry values. It returns null when the name
        /// gives an invalid file name; otherwise it returns a path under the all-users desktop,
        /// e.g. name Apps gives &lt;common desktop&gt;\Apps.lnk.
        /// </summary>
        private static string GetDesktopShortcutPath(object name)
        {
            string fileName = $"{name}.lnk";
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }

            return $"{Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory)}\\{fileName}";
        }

        private static string ParseNsLookupOutput(string output)
        {
            Log.For(typeof(RemoteAppHelper)).Info("Parse NsLookup command output...");

            if (output.Contains(TextString))
            {
                return Regex.Split(output, TextString)[1].Split('"')[1].Trim('"', ' ');
            }

            return null;
        }

        private static void AddConnectionUrlToWcxFile(string connectionUrl)
        {
            Log.For(typeof(RemoteAppHelper)).Info("Add Connection Url To Wcx File...");

            // Loads the template from the application directory and saves the change back to the
            // same file, which CreateConnection later passes to the setup.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "RemoteAppsConfig.wcx";
            var doc = new XmlDocument();

            Log.For(typeof(RemoteAppHelper)).Info($"Loading file from {filePath}...");
            doc.Load(filePath);
            Log.For(typeof(RemoteAppHelper)).Info("File loaded.");

            Log.For(typeof(RemoteAppHelper)).Info("Adding url...");
            // Only the first defaultFeed element is updated; if there is none, the node is null
            // and reading its attributes throws to SetUpConnection's catch.
            XmlNode defaultFeedNode = doc.GetElementsByTagName(DefaultFeedTagName)[0];
            // The url attribute must already exist; it is overwritten and never added.
            if (defaultFeedNode.Attributes?[UrlAttributeName] != null)
            {
                defaultFeedNode.Attributes[UrlAttributeName].Value = connectionUrl;
                doc.Save(filePath);
                Log.For(typeof(RemoteAppHelper)).Info("Url added.");
            }
            else
            {
                throw new NullReferenceException($"Tag: {DefaultFeedTagName} doesn't contain corresponding attributes.");
            }

            Log.For(typeof(RemoteAppHelper)).Info("Connection Url Added To Wcx File.");
        }

        private static void CreateConnection()
        {
            string wcxFilePath = AppDomain.CurrentDomain.BaseDirectory + "RemoteAppsConfig.wcx";
            // Quotes the path so a base directory containing spaces stays one argument.
            string arguments = SetUpRemoteAppConnectionCommand + "\"" + wcxFilePath + "\"";
            ProcessHelper.StartProcess(CmdFileName, arguments, ProcessWindowStyle.Hidden, CreateNoWindow, UseShellExecute, RedirectStandardOutput);
        }

        private static void CreateCredentials(string connectionUrl, Credential credentials)
        {
            string target = connectionUrl.Split('/')[2];
            var crdentialService = new CredentialService();
            // Stored as a domain password credential for that host, reusing the user name and
            // password of the credential read in SetUpConnection.
            crdentialService.Create(target, CredentialType.DomainPassword, credentials.Username, credentials.Password);
        }
        #endregion

        #region Helper Getters

        /// <summary>
        /// Finds the feed under HKCU whose Url value matches connectionUrl, ignoring case, and
        /// returns the named value from it as a string. It returns null when the Feeds key is
        /// missing, when no feed matches, or when the value is absent.
        /// </summary>
        private static string GetFeedValue(string connectionUrl, string key)
        {
            Log.For(typeof(RemoteAppHelper)).Info($"Get value by Connection Url: {connectionUrl}, Key: {key}");

            RegistryKey feedsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\Microsoft\\Workspaces\\Feeds", true);

            if (feedsKey == null)
            {
                Log.For(typeof(RemoteAppHelper)).Info("Feeds doesn't exist");
                return null;
            }

            foreach (string subKeyName in feedsKey.GetSubKeyNames())
            {
                string feedFullname = @"SOFTWARE\\Microsoft\\Workspaces\\Feeds\" + subKeyName;
                // A subkey that cannot be opened gives null and is passed over by the
                // null-conditional reads.
                RegistryKey feedKey = Registry.CurrentUser.OpenSubKey(feedFullname, true);

                Log.For(typeof(RemoteAppHelper)).Info($"Try to get connection url from subkey name: {subKeyName}");
                string feedUrl = feedKey?.GetValue(RegistryUrlValueName)?.ToString();
                Log.For(typeof(RemoteAppHelper)).Info($"Connection url: {feedUrl}");

                if (feedUrl != null && feedUrl.Equals(connectionUrl, StringComparison.CurrentCultureIgnoreCase))
                {
                    return feedKey.GetValue(key)?.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Deletes every feed subtree whose Url matches, not only the first; the final log line is
        /// written whether or not any feed matched.
        /// </summary>
        private static void RemoveConnectionRegistry(string connectionUrl)
        {
            Log.For(typeof(RemoteAppHelper)).Info($"Remove feed form registry by Connection Url: {connectionUrl}");

            RegistryKey feedsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\Microsoft\\Workspaces\\Feeds", true);

            if (feedsKey == null)
            {
                Log.For(typeof(RemoteAppHelper)).Info("Feeds doesn't exist.");
                return;
            }

            foreach (string subKeyName in feedsKey.GetSubKeyNames())
            {
                string feedFullname = @"SOFTWARE\\Microsoft\\Workspaces\\Feeds\" + subKeyName;
                RegistryKey feedKey = Registry.CurrentUser.OpenSubKey(feedFullname, true);

                Log.For(typeof(RemoteAppHelper)).Info($"Try to get connection url from subkey name: {subKeyName}");
                string feedUrl = feedKey?.GetValue(RegistryUrlValueName)?.ToString();
                Log.For(typeof(RemoteAppHelper)).Info($"Connection url: {feedUrl}");

                if (feedUrl != null && feedUrl.Equals(connectionUrl, StringComparison.CurrentCultureIgnoreCase))
                {
                    Registry.CurrentUser.DeleteSubKeyTree(feedFullname);
                }
            }

            Log.For(typeof(RemoteAppHelper)).Info("Feed removed from registry.");
        }

        /// <summary>
        /// Runs the same search as GetFeedValue but only reports whether a matching feed exists.
        /// </summary>
        private static bool IsConnectionCreated(string connectionUrl)
        {
            Log.For(typeof(RemoteAppHelper)).Info($"Check if connection for {connectionUrl} exist.");

            RegistryKey feedsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\\Microsoft\\Workspaces\\Feeds", true);

            if (feedsKey == null)
            {
                Log.For(typeof(RemoteAppHelper)).Info("Feeds doesn't exist");
                return false;
            }

            foreach (string subKeyName in feedsKey.GetSubKeyNames())
            {
                string feedFullname = @"SOFTWARE\\Microsoft\\Workspaces\\Feeds\" + subKeyName;
                RegistryKey feedKey = Registry.CurrentUser.OpenSubKey(feedFullname, true);

                Log.For(typeof(RemoteAppHelper)).Info($"Try to get connection url from subkey name: {subKeyName}");
                string feedUrl = feedKey?.GetValue(RegistryUrlValueName)?.ToString();
                Log.For(typeof(RemoteAppHelper)).Info($"Connection url: {feedUrl}");

                if (feedUrl != null && feedUrl.Equals(connectionUrl, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
