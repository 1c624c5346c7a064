/*
 * Keeps the current user's Outlook signature in line with the one served by the device API.
 * SetEmailSignature is the public entry point and first applies the roaming toggle. It stops early
 * if the feature is off, no credential username is stored or Outlook's major version is below 15.
 * Otherwise it fetches HTML and text signatures, writes the files that differ from disk, and
 * assigns the signature name to matching accounts in every Outlook profile. It restarts Outlook
 * only when a file changed, and it logs and swallows any exception.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.User.Setting;
using NLog;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class OutlookSignatureService : Singleton<OutlookSignatureService>
    {
        public const string EmailSignatureFile = "EmailSignature.htm";
        public const string OfficeSignaturesRegistryKey = "Signatures";
        public const string OfficeSignaturesFolderName = "Signatures";

        private OutlookSignatureService()
        {
        }

        public void SetEmailSignature()
        {
            try
            {
                Log.Info("Set email signature...");

                // Runs before the enabled check, so the roaming value is applied or cleared even
                // when automatic signatures are off.
                UpdateDisableRoamingSignaturesTemporaryToggle();

                var enabled = SettingsHelper.Get<bool>(Singleton<CommonSettings>.Inst, CommonSettingKeys.AutomaticOutlookSignatureEnabled);
                if (!enabled)
                {
                    Log.Info("Email signature is disabled.");
                    return;
                }

                var username = Singleton<UserSettings>.Inst.GetCredentials(UserSettingKeys.TalleRexCredentias)?.Username;
                if (string.IsNullOrEmpty(username))
                {
                    Log.Info("Credential username is empty, skip setting email signature.");
                    return;
                }

                var outlookVersionStr = Singleton<OutlookService>.Inst.GetInstalledOutlookVersion();
                // Version needs at least major.minor, e.g. "16.0.4266" gives Major 16; a null or
                // malformed string throws and ends the run in the catch below.
                var outlookVersion = new Version(outlookVersionStr);
                if (outlookVersion.Major < 15)
                {
                    Log.Info("Installed outlook version not appropriate (< 15).");
                    return;
                }

                // Resolves to %APPDATA%\Microsoft\Signatures, created up front so the later writes
                // have a folder.
                var outlookSignaturesLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Signatures");
                if (!Directory.Exists(outlookSignaturesLocation))
                {
                    Directory.CreateDirectory(outlookSignaturesLocation);
                }

                var prefix = SettingsHelper.Get<string>(Singleton<CommonSettings>.Inst, CommonSettingKeys.AutomaticOutlookSignaturePrefix);
                Log.Info($"Signature prefix is {prefix}.");

                // The file base name is prefix plus username, e.g. prefix "Corp-" and username
                // "user1" give Corp-user1.htm and Corp-user1.txt; a null prefix concatenates as
                // empty.
                var name = prefix + username;
                var htmlFile = outlookSignaturesLocation + @"\" + name + ".htm";
                var textFile = outlookSignaturesLocation + @"\" + name + ".txt";

                var htmlSignature = Singleton<UserApiService>.Inst.GetFromApi<string>("/api/v2/device/GetEmailSignatureHtml", null);
                var textSignature = Singleton<UserApiService>.Inst.GetFromApi<string>("/api/v2/device/GetEmailSignatureText", null);
                // Files are removed only when both are null; if just one is null, that kind's
                // existing file is left as it is.
                if (htmlSignature == null && textSignature == null)
                {
                    Log.Info("Email signature text is null, removing signatures.");

                    Singleton<FileService>.Inst.DeleteFile(htmlFile);
                    Singleton<FileService>.Inst.DeleteFile(textFile);

                    return;
                }

                Singleton<RegistryService>.Inst.SetHkcuKey(@"Software\Microsoft\Office", OfficeSignaturesRegistryKey, OfficeSignaturesFolderName);

                var RecreateEmailProfileOutlookNeeded = false;
                // Writing without a byte order mark keeps the file bytes identical to what
                // IsEmailSignatureUpdated decodes, so an unchanged signature compares equal next
                // time instead of forcing a rewrite and an Outlook restart.
                var utf8WithoutBom = new UTF8Encoding(false);

                // A missing file counts as updated, so the first run always writes it.
                if (htmlSignature != null && IsEmailSignatureUpdated(htmlSignature, htmlFile))
                {
                    Log.Info("Update html signature: " + htmlFile);
                    File.WriteAllText(htmlFile, htmlSignature, utf8WithoutBom);
                    RecreateEmailProfileOutlookNeeded = true;
                }


                if (textSignature != null && IsEmailSignatureUpdated(textSignature, textFile))
                {
                    Log.Info("Update text signature: " + textFile);
                    File.WriteAllText(textFile, textSignature, utf8WithoutBom);
                    RecreateEmailProfileOutlookNeeded = true;
                }

                //set email signature in registry
                SetEmailSignatureInRegistry(username, name, outlookVersion);

                if (!RecreateEmailProfileOutlookNeeded)
                {
                    Log.Info("Signatures haven't changed");
                    return;
                }

                //restart Outlook if need it
                var wasRunning = Singleton<OutlookService>.Inst.IsOutlookRunning();

                // The close is followed by a kill of any remaining process before the optional
                // restart.
                Singleton<OutlookService>.Inst.CloseOutlook();
                Singleton<OutlookService>.Inst.KillOutlookProcess();

                if (wasRunning)
                {
                    Singleton<OutlookService>.Inst.StartOutlook();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(SetEmailSignature));
            }
            finally
            {
                // Logged on every exit, including the early returns.
                Log.Info("Email signature set is finished.");
            }
        }

        /// <summary>
        /// Mirrors the DisableRoaming setting into DisableRoamingSignaturesTemporaryToggle under
        /// each HKCU\Software\Microsoft\Office\&lt;subkey&gt;\Outlook\Setup that exists: true
        /// writes DWORD 1, and false deletes the value if it is present.
        /// </summary>
        private void UpdateDisableRoamingSignaturesTemporaryToggle()
        {
            try
            {
                var disableRoaming = SettingsHelper.Get<bool>(Singleton<CommonSettings>.Inst, CommonSettingKeys.AutomaticOutlookSignatureDisableRoaming);

                // Opened read-only; each Setup key below is opened writable on its own.
                var officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office");

                if (officeKey == null)
                {
                    Log.Info(@"Can't find HKEY_CURRENT_USER\Software\Microsoft\Office key");
                    return;
                }

                // Walks every child of the Office key, not only version folders; children without
                // Outlook\Setup are skipped.
                foreach (var subKeyName in officeKey.GetSubKeyNames())
                {
                    var disableRoamingSignaturesTemporaryToggleKey = officeKey.OpenSubKey(subKeyName + @"\Outlook\Setup", true);

                    if (disableRoamingSignaturesTemporaryToggleKey != null)
                    {
                        if (!disableRoaming)
                        {
                            if (disableRoamingSignaturesTemporaryToggleKey.GetValue("DisableRoamingSignaturesTemporaryToggle") != null)
                            {
                                disableRoamingSignaturesTemporaryToggleKey.DeleteValue("DisableRoamingSignaturesTemporaryToggle");
                            }
                        }
                        else
                        {
                            disableRoamingSignaturesTemporaryToggleKey.SetValue("DisableRoamingSignaturesTemporaryToggle", 1, RegistryValueKind.DWord);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Log.Error(ex, nameof(UpdateDisableRoamingSignaturesTemporaryToggle));
            }
        }

        private void SetEmailSignatureInRegistry(string username, string signatureName, Version outlookVersion)
        {
            try
            {
                Log.Info($"Set email signature in registry with parameters Username: {username}, SignatureName: {signatureName}, OutlookVersion: {outlookVersion}...");
                if (string.IsNullOrEmpty(username))
                {
                    Log.Info("Username is null or empty.");
                    return;
                }

                // e.g. version 16.0.4266 gives Software\Microsoft\Office\16.0\Outlook\Profiles.
                var profilesRegistryPath = $@"Software\Microsoft\Office\{outlookVersion.Major}.{outlookVersion.Minor}\Outlook\Profiles";

                Log.Info($"Profiles registry path: {profilesRegistryPath}");

                // Retries while no account matched: up to 10 passes with a 60-second sleep between
                // them, so at most nine minutes of waiting on the calling thread.
                var retry = true;
                var tryCount = 0;
                while (retry && tryCount < 10)
                {
                    // Reopened on each pass so profiles created during the wait are seen; a
                    // missing Profiles key ends the method at once without retrying.
                    var ProfilesKey = Registry.CurrentUser.OpenSubKey(profilesRegistryPath, true);
                    if (ProfilesKey == null)
                    {
                        Log.Info("Profiles key is null");
                        return;
                    }

                    retry = ProcessProfile(ProfilesKey, profilesRegistryPath, signatureName, username);
                    tryCount++;
                    if (retry && tryCount < 10)
                    {
                        Log.Info("Wait a minute while account configuring.");
                        Thread.Sleep(60000);
                    }
                }
                // Also logged when all ten passes found no matching account.
                Log.Info("Email signature setted in registry.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        /// <summary>
        /// Returns false once any account in any profile matches the username, and true when none
        /// did, which tells the caller to wait and retry. Every matching account is updated, not
        /// just the first.
        /// </summary>
        private bool ProcessProfile(RegistryKey profilesKey, string profilesRegistryPath, string signatureName, string userName)
        {
            var retry = true;
            foreach (var profileKeyName in profilesKey.GetSubKeyNames())
            {
                Log.Info(string.Format("ProfileKeyName: {0}", profileKeyName));

                // The accounts subkey has a fixed name; profiles without it are skipped.
                var AccountsKeyName = profilesKey.OpenSubKey(profileKeyName, true)?.OpenSubKey("9375CFF0413111d3B88A00104B2A6676", true);
                if (AccountsKeyName == null)
                {
                    Log.Info("Accounts key is null");
                    continue;
                }

                foreach (var AccountLeyName in AccountsKeyName.GetSubKeyNames())
                {
                    var AccountRegistryPath = profilesRegistryPath + "\\" + profileKeyName + "\\9375CFF0413111d3B88A00104B2A6676\\" + AccountLeyName;
                    Log.Info(string.Format("AccountRegistryPath: {0}", AccountRegistryPath));

                    var RealKeyName = Registry.CurrentUser.OpenSubKey(AccountRegistryPath, true);

                    // "Account Name" may be a byte array, decoded here as UTF-16 little-endian, or
                    // a string; any other type or a missing key never matches.
                    var accountName = RealKeyName?.GetValue("Account Name");
                    if (accountName is byte[])
                    {
                        accountName = Encoding.Unicode.GetString((byte[])accountName);
                    }
                    Log.Info($"Account Name: {accountName}");

                    // Case-sensitive prefix match against the credential username, e.g. username
                    // "user1" matches an account named "user1-work".
                    if (accountName is string accName && accName.StartsWith(userName))
                    {
                        // Both new-message and reply/forward signatures get the file base name
                        // without extension.
                        RealKeyName.SetValue("New Signature", signatureName ?? "");
                        RealKeyName.SetValue("Reply-Forward Signature", signatureName ?? "");
                        retry = false;
                        Log.Info("Email signature setted.");
                    }
                }
            }
            return retry;
        }

        /// <summary>
        /// Reads the destination as UTF-8 and compares it ordinally with the API text, where true
        /// means the file must be rewritten; a missing or unreadable file throws, is logged and
        /// counts as updated.
        /// </summary>
        private bool IsEmailSignatureUpdated(string emailSignatureText, string destinationPath)
        {
            try
            {
                Log.Info("Check if signature updated.");
                Log.Info($"Signature from api: {emailSignatureText}, destination path: {destinationPath}");

                var file = File.ReadAllBytes(destinationPath);
                var currentSignature = Encoding.UTF8.GetString(file, 0, file.Length);
                Log.Info($"Current signature: {currentSignature}");

                var isUpdated = emailSignatureText != currentSignature;
                Log.Info($"Is signature updated: {isUpdated}");

                return isUpdated;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                return true;
            }
        }
    }
}
