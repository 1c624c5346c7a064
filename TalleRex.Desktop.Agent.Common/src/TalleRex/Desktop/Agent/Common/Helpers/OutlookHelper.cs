/*
 * Manages a desktop Outlook installation and its MAPI profile: it detects, starts, closes or kills
 * Outlook, reads its version and bitness, adds Exchange services to the default profile through
 * the ProfMan wrapper, and writes signatures and account names into the per-version Outlook
 * registry profile keys. Profile work follows one order: LoadProfman sets the wrapper's DLL paths,
 * ProfManLoader.new_Profiles opens the profile store, and the Exchange service's providers are
 * scanned by 1-based index. The scan skips the directory, message-store and transport resource
 * types, except on the 2016 account path, which skips only directory and transport. Registry work
 * builds a 'major.minor' key from GetInstalledOutlookVersion, walks each profile's accounts subkey
 * and matches on the 'Account Name' value. Several public methods log and swallow exceptions,
 * while GetInstalledOutlookVersion rethrows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using CredentialManagement;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Enums;
using TalleRex.Desktop.Agent.Common.Loaders;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Providers.WinAgent;
using Application = Microsoft.Office.Interop.Outlook.Application;
using ProfMan;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    public static class OutlookHelper
    {
        /// <summary>
        /// Name given to the profile that GetDefaultProfile creates when no default profile exists.
        /// </summary>
        private const string ProfileName = "Outlook";
        /// <summary>
        /// Passed to Process.Start as is; KillOutlookProcess strips ".EXE" because process lookup
        /// by name takes the name without its extension.
        /// </summary>
        private const string OutlookProcessName = "OUTLOOK.EXE";
        /// <summary>
        /// Values compared against the registry "Bitness" string read in GetOutlookBitness.
        /// </summary>
        private const string OutlookX86Bitness = "x86";
        private const string OutlookX64Bitness = "x64";
        /// <summary>
        /// Service name used both to add the Exchange service and to recognise it when scanning a
        /// profile's services.
        /// </summary>
        private const string MicrosoftExchangeServiceName = "MSEMS";
        /// <summary>
        /// Display name given to the service by CreateRohProfile; SetAccountName later renames
        /// registry accounts that still carry exactly this name.
        /// </summary>
        private const string MicrosoftExchangeServiceDisplayName = "Microsoft Exchange";
        /// <summary>
        /// Provider resource types that the profile scans skip, so that only the remaining Exchange
        /// provider's profile section is read or written.
        /// </summary>
        private const int MicrosoftExchangeMessageStoreResourceType = 33;
        private const int MicrosoftExchangeDirectoryServiceResourceType = 35;
        private const int MicrosoftExchangeTransportResourceType = 36;
        /// <summary>
        /// MAPI property tags: the low word 0x001F marks a Unicode string property and 0x0003 a
        /// 32-bit integer property.
        /// </summary>
        private const int PrProfileUnresolvedNameW = 0x6607001F;
        private const int PrProfileUnresolvedServerW = 0x6608001F;
        private const int PrProfileAuthPackage = 0x66190003;
        private const int PrRohProxyAuthScheme = 0x66270003;
        private const int PrRohFlags = 0x66230003;
        private const int PrRohProxyServerW = 0x6622001F;
        private const int PrProfileUserSmtpEmailAddressW = 0x6641001F;
        private const int PrDisplayNameW = 0x3001001F;
        /// <summary>
        /// Values written to PrProfileAuthPackage: none for anonymous authentication, negotiate for
        /// every other package.
        /// </summary>
        private const int RpcCAuthnNone = 0;
        private const int RpcCAuthnGssNegotiate = 9;
        /// <summary>
        /// Values written to PrRohProxyAuthScheme: NTLM for AuthPackage.Ntlm, Basic for every other
        /// package.
        /// </summary>
        private const int RpcCHttpAuthnSchemeNtlm = 2;
        private const int RpcCHttpAuthnSchemeBasic = 1;
        /// <summary>
        /// Bit flags OR-ed together into PrRohFlags by CreateRohProfile; each constant is a
        /// distinct bit.
        /// </summary>
        private const int RohflagsUseRoh = 0x00000001;
        private const int RohflagsSslOnly = 0x00000002;
        private const int RohflagsMutualAuth = 0x00000004;
        private const int RohflagsHttpFirstOnFast = 0x00000008;
        private const int RohflagsHttpFirstOnSlow = 0x00000020;
        public const string O365AutodiscoverRedirectServerFqdn = "outlook.office365.com";
        public const string O365ServerName = "outlook";

        /// <summary>
        /// Uses a ProgID lookup, which returns null when the ProgID is not registered, so this
        /// reports registration rather than whether Outlook is running.
        /// </summary>
        public static bool IsOutlookInstalled()
        {
            Log.For(typeof(OutlookHelper)).Info("Check if outlook is installed.");
            return Type.GetTypeFromProgID("Outlook.Application") != null;
        }


        /// <summary>
        /// GetActiveObject throws when no running instance is registered, so the catch is the
        /// normal "not running" path even though it also logs at error level.
        /// </summary>
        public static bool IsOutlookRunning()
        {
            try
            {
                Log.For(typeof(OutlookHelper)).Info("Check if outlook is running.");
                Marshal.GetActiveObject("Outlook.Application");
                Log.For(typeof(OutlookHelper)).Info("Outlook is running.");
                return true;
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Info("Outlook is not running.");
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
                return false;
            }
        }


        public static void CloseOutlook()
        {
            Log.For(typeof(OutlookHelper)).Info("Closing outlook...");
            try
            {
                var officeApp = Marshal.GetActiveObject("Outlook.Application") as Application;
                // Explorers is a 1-based COM collection, so index 1 is the first open window; if
                // no window is open the call throws, is caught below, and "Outlook closed." is
                // still logged.
                officeApp?.Explorers[1].Close();
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
            }

            Log.For(typeof(OutlookHelper)).Info("Outlook closed.");
        }

        private static void KillOutlookProcess()
        {
            Log.For(typeof(OutlookHelper)).Info("Kill outlook process...");
            try
            {
                // "OUTLOOK.EXE" becomes "OUTLOOK". A failing Kill leaves the loop, so any
                // processes after it in the list are not killed.
                var processList = Process.GetProcessesByName(OutlookProcessName.Replace(".EXE", ""));
                foreach (var process in processList)
                {
                    process.Kill();
                    Log.For(typeof(OutlookHelper)).Info("Outlook process killed.");
                }
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns both flags false when no default profile exists. Otherwise it matches each
        /// qualifying Exchange provider by unresolved name: an equal server sets the on-premise
        /// flag and a different server sets the online flag. The scan does not stop at a match, so
        /// both flags can end up true.
        /// </summary>
        public static OutlookAccountExistModel IsAccountExist(string email, string serverName)
        {
            Log.For(typeof(OutlookHelper)).Info("Check if account already exist...");
            Log.For(typeof(OutlookHelper)).Info($"Email: {email}, ServerName: {serverName}.");
            var outlookAccountExistModel = new OutlookAccountExistModel();
            // Sets the wrapper's DLL paths before new_Profiles opens the profile store.
            LoadProfman();
            var prSrv = ProfManLoader.new_Profiles();
            Profile profile;
            try
            {
                Log.For(typeof(OutlookHelper)).Info("Try to get default profile.");
                // Reading DefaultProfile throws when no default profile exists; that case is
                // handled as "no account" here rather than creating one as GetDefaultProfile does.
                profile = prSrv.DefaultProfile;
            }
            catch (Exception)
            {
                Log.For(typeof(OutlookHelper)).Info("Default profile doesn't exist.");
                outlookAccountExistModel.IsExchangeOnPremiseAccountExist = false;
                outlookAccountExistModel.IsExchangeOnlineAccountExist = false;
                return outlookAccountExistModel;
            }

            var services = profile.Services;
            // Services and Providers are 1-based collections, hence the loops run from 1 to Count
            // inclusive.
            for (var serviceNum = 1; serviceNum <= services.Count; serviceNum++)
            {
                var service = services[serviceNum];
                if (service.ServiceName == MicrosoftExchangeServiceName)
                {
                    var providers = service.Providers;
                    for (var providerNum = 1; providerNum <= providers.Count; providerNum++)
                    {
                        var provider = providers[providerNum];
                        if (provider.ResourceType != MicrosoftExchangeDirectoryServiceResourceType &&
                            provider.ResourceType != MicrosoftExchangeMessageStoreResourceType &&
                            provider.ResourceType != MicrosoftExchangeTransportResourceType)
                        {
                            var profileUnresolvedName = provider.ProfSect[PrProfileUnresolvedNameW];
                            var profileUnresolvedServer = provider.ProfSect[PrProfileUnresolvedServerW];
                            // The casts are reference casts of the property values; a missing
                            // value gives null, which never equals a non-null email.
                            if ((string)profileUnresolvedName == email && (string)profileUnresolvedServer == serverName)
                            {
                                Log.For(typeof(OutlookHelper)).Info("Exchange On Premise account exist.");
                                outlookAccountExistModel.IsExchangeOnPremiseAccountExist = true;
                            }

                            if ((string)profileUnresolvedName == email && (string)profileUnresolvedServer != serverName)
                            {
                                Log.For(typeof(OutlookHelper)).Info("Exchange Online account exist.");
                                outlookAccountExistModel.IsExchangeOnlineAccountExist = true;
                            }
                        }
                    }
                }
            }

            Log.For(typeof(OutlookHelper)).Info("Checking finished.");
            return outlookAccountExistModel;
        }

        /// <summary>
        /// Matches the accounts that CreateOutlook2016Account writes: a provider counts only if it
        /// has an SMTP address property. The match is then on display name equal to the email, or
        /// on SMTP address equal to it case-insensitively. Returns at the first match and returns
        /// false when no default profile exists.
        /// </summary>
        public static bool Is2016AccountExist(string email)
        {
            Log.For(typeof(OutlookHelper)).Info("Check if 2016 account already exist...");
            Log.For(typeof(OutlookHelper)).Info($"Email: {email}");
            LoadProfman();
            var prSrv = ProfManLoader.new_Profiles();
            Profile profile;
            try
            {
                Log.For(typeof(OutlookHelper)).Info("Try to get default profile.");
                profile = prSrv.DefaultProfile;
            }
            catch (Exception)
            {
                Log.For(typeof(OutlookHelper)).Info("Default profile doesn't exist.");
                return false;
            }

            var services = profile.Services;
            for (var serviceNum = 1; serviceNum <= services.Count; serviceNum++)
            {
                var service = services[serviceNum];
                if (service.ServiceName == MicrosoftExchangeServiceName)
                {
                    var providers = service.Providers;
                    for (var providerNum = 1; providerNum <= providers.Count; providerNum++)
                    {
                        var provider = providers[providerNum];
                        if (provider.ResourceType != MicrosoftExchangeDirectoryServiceResourceType &&
                            provider.ResourceType != MicrosoftExchangeMessageStoreResourceType &&
                            provider.ResourceType != MicrosoftExchangeTransportResourceType)
                        {
                            var displayName = provider.ProfSect[PrDisplayNameW];
                            var providerEmail = provider.ProfSect[PrProfileUserSmtpEmailAddressW]?.ToString();
                            // The display-name comparison is case-sensitive, while the SMTP
                            // comparison ignores case, so "User@x" matches a stored SMTP "user@x"
                            // but not an identical display name.
                            if (providerEmail != null && ((string)displayName == email || string.Equals(providerEmail, email, StringComparison.OrdinalIgnoreCase)))
                            {
                                Log.For(typeof(OutlookHelper)).Info("2016 account exist.");
                                return true;
                            }
                        }
                    }
                }
            }

            Log.For(typeof(OutlookHelper)).Info("2016 account doesn't exist.");
            return false;
        }

        /// <summary>
        /// Adds a new Exchange service to the default profile, creating that profile if needed, and
        /// configures it for RPC over HTTP. The properties go to the last provider that is not of
        /// the three skipped resource types; if none qualifies, they go to the profile's global
        /// section.
        /// </summary>
        public static void CreateRohProfile(string email, string autodiscoverRedirectServerFqdn, string serverName,
            AuthPackage authPackage, bool isSsl)
        {
            Log.For(typeof(OutlookHelper)).Info(
                $"Creating ROH profile with parameters - Email: {email}, AutodiscoverRedirectServerFQDN: {autodiscoverRedirectServerFqdn}, ServerName: {serverName}, AuthPackage: {authPackage}, IsSsl: {isSsl}.");
            var profile = GetDefaultProfile();
            Log.For(typeof(OutlookHelper)).Info(
                $"Add exchange service to profile wit parameters - MicrosoftExchangeServiceName: {MicrosoftExchangeServiceName}, MicrosoftExchangeServiceDisplayName: {MicrosoftExchangeServiceDisplayName}");
            var service = profile.Services.Add(MicrosoftExchangeServiceName, MicrosoftExchangeServiceDisplayName, false, 0);
            var profSect = profile.GlobalProfSect;
            var providers = service.Providers;
            // No break: when several providers qualify, the last one in index order receives the
            // properties.
            for (var providerNum = 1; providerNum <= providers.Count; providerNum++)
            {
                var provider = service.Providers[providerNum];
                if (provider.ResourceType != MicrosoftExchangeDirectoryServiceResourceType &&
                    provider.ResourceType != MicrosoftExchangeMessageStoreResourceType &&
                    provider.ResourceType != MicrosoftExchangeTransportResourceType)
                {
                    profSect = provider.ProfSect;
                }
            }

            Log.For(typeof(OutlookHelper)).Info("Set profile properties.");
            profSect[0x3D16001F] = email;
            profSect[0x3D17001F] = serverName;
            profSect[PrProfileUnresolvedServerW] = serverName;
            profSect[PrProfileUnresolvedNameW] = email;
            // AnonymousAuthentication writes 0; any other package writes 9.
            profSect[PrProfileAuthPackage] = authPackage == AuthPackage.AnonymousAuthentication ? RpcCAuthnNone : RpcCAuthnGssNegotiate;
            // Base flags are 0x1 | 0x8 | 0x20 = 0x29; with isSsl this becomes 0x2B.
            var flags = RohflagsUseRoh | RohflagsHttpFirstOnFast | RohflagsHttpFirstOnSlow;
            if (isSsl)
            {
                flags |= RohflagsSslOnly;
            }

            // NTLM always forces SSL-only and mutual authentication, whatever isSsl says: 0x29 |
            // 0x4 | 0x2 = 0x2F.
            if (authPackage == AuthPackage.Ntlm)
            {
                profSect[PrRohProxyAuthScheme] = RpcCHttpAuthnSchemeNtlm;
                flags |= RohflagsMutualAuth | RohflagsSslOnly;
            }
            else
            {
                profSect[PrRohProxyAuthScheme] = RpcCHttpAuthnSchemeBasic;
            }

            profSect[PrRohFlags] = flags;
            profSect[PrRohProxyServerW] = autodiscoverRedirectServerFqdn;
            Log.For(typeof(OutlookHelper)).Info("ROH profile created.");
        }

        /// <summary>
        /// Adds a new Exchange service named after the email to the default profile, creating that
        /// profile if needed. It writes the email as both SMTP address and display name to every
        /// provider except the directory and transport types; unlike the other scans, message-store
        /// providers are included. Is2016AccountExist recognises accounts by these two properties.
        /// </summary>
        public static void CreateOutlook2016Account(string email)
        {
            Log.For(typeof(OutlookHelper)).Info("Creating Outlook 2016 account...");
            var service = GetDefaultProfile().Services.Add(MicrosoftExchangeServiceName, email, false, 0);
            var providers = service.Providers;
            for (var providerNum = 1; providerNum <= providers.Count; providerNum++)
            {
                var provider = service.Providers[providerNum];
                if (provider.ResourceType != MicrosoftExchangeDirectoryServiceResourceType &&
                    provider.ResourceType != MicrosoftExchangeTransportResourceType)
                {
                    var profSect = provider.ProfSect;
                    profSect[PrProfileUserSmtpEmailAddressW] = email;
                    profSect[PrDisplayNameW] = email;
                }
            }

            Log.For(typeof(OutlookHelper)).Info("Outlook 2016 account created.");
        }

        public static void StartOutlook()
        {
            Log.For(typeof(OutlookHelper)).Info("Starting otlook...");
            // Process.Start resolves the bare executable name, so Outlook must be reachable that
            // way; any failure propagates to the caller.
            Process.Start(OutlookProcessName);
            Log.For(typeof(OutlookHelper)).Info("Outlook started.");
        }

        /// <summary>
        /// Instantiates the Outlook application through its COM class and returns its Version
        /// string (dotted, e.g. "16.0.x.y"). Callers split it on '.' and use the first two parts,
        /// or check its prefix. Any failure is logged and rethrown wrapped in a plain Exception.
        /// </summary>
        public static string GetInstalledOutlookVersion()
        {
            Log.For(typeof(OutlookHelper)).Info("Get Installed Outlook Version...");
            try
            {
                Application application =
                    (Application) Activator.CreateInstance(Marshal.GetTypeFromCLSID(
                        new Guid("0006F03A-0000-0000-C000-000000000046")));
                Log.For(typeof(OutlookHelper)).Info($"AppVersion: {application.Version}");
                return application.Version;
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
                throw new Exception(ex.Message, ex);
            }
        }

        public static void StartEmailCreatingProcess()
        {
            Log.For(typeof(OutlookHelper)).Info("Starting email creating process...");
            try
            {
                // Convert.ToBoolean(null) is false, so a missing service manager or registry value
                // is treated as disabled and nothing is launched.
                if (!Convert.ToBoolean(AppHelper.GetServiceManager()?.GetHkcuKey(
                         "SYSTEM\\\\CurrentControlSet\\\\Services\\\\WebClient\\\\Parameters",
                         "MapiProfileEnabled")))
                {
                    Log.For(typeof(OutlookHelper)).Info("MAPI Profile disabled.");
                    return;
                }
                // GetOutlookBitness returns null on any failure, which falls into the branch below
                // that launches both helpers.
                var bitness = GetOutlookBitness();
                var x86Path = AppDomain.CurrentDomain.BaseDirectory + "TalleRex.Desktop.Agent.EmailX86.exe";
                var x64Path = AppDomain.CurrentDomain.BaseDirectory + "TalleRex.Desktop.Agent.EmailX64.exe";
                // When the bitness is unknown or unexpected, both the x86 and x64 helper
                // executables are launched instead of one.
                if (bitness != OutlookX86Bitness && bitness != OutlookX64Bitness)
                {
                    ApplicationLoader.LaunchProcess(x86Path, false);
                    ApplicationLoader.LaunchProcess(x64Path, false);
                }
                else
                {
                    ApplicationLoader.LaunchProcess(bitness == OutlookX86Bitness ? x86Path : x64Path, false);
                }
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
            }

            Log.For(typeof(OutlookHelper)).Info("Email creating process started.");
        }

        /// <summary>
        /// Writes the signature HTML fetched from the API to the install directory, then copies it
        /// to the user's roaming Signatures folder. It then registers it as the new and reply
        /// signature for the matching account and kills Outlook. Only Outlook versions starting
        /// with "15" or "16" are handled, and every failure is logged and swallowed.
        /// </summary>
        public static void SetEmailSignature()
        {
            try
            {
                Log.For(typeof(OutlookHelper)).Info("Set email signature...");
                // The credential's username names the signature file and selects the registry
                // account; a null credential or empty username keeps the default file name and
                // skips the registry step.
                var credentials = new CredentialService().Get("SyteraMapDriveClient");
                var outlookVersion = GetInstalledOutlookVersion();
                // Prefix check on the version string, e.g. "16.0.5000.1000" passes and
                // "14.0.7000.1000" returns early.
                if (!outlookVersion.StartsWith("16") && !outlookVersion.StartsWith("15"))
                {
                    Log.For(typeof(OutlookHelper)).Info("Installed outlook version not appropriate.");
                    return;
                }

                var emailSignatureText = ApiHelper.GetFromApi<string>("/api/device/getemailsignaturetext", true);
                if (string.IsNullOrEmpty(emailSignatureText))
                {
                    Log.For(typeof(OutlookHelper)).Info("Email signature text is null or empty.");
                    return;
                }

                RegistryHelper.SetHkcuKey("Software\\Microsoft\\Office", "Signatures", "Signatures");
                var emailSignatureFilePath =
                    $"{AppDomain.CurrentDomain.BaseDirectory}\\{"EmailSignature.htm"}";
                Log.For(typeof(OutlookHelper))
                    .Info("Email signature source file path: " + emailSignatureFilePath);
                File.WriteAllText(emailSignatureFilePath, emailSignatureText);
                // With username "user" the file becomes "user.htm" and the registry value "user";
                // without one both fall back to "EmailSignature.htm" and "EmailSignature".
                var signaturesPath = "EmailSignature.htm";
                if (!string.IsNullOrEmpty(credentials?.Username)) signaturesPath = $"{credentials.Username}.htm";
                var signatureFilePath = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\Microsoft\{"Signatures"}\{signaturesPath}";
                Log.For(typeof(OutlookHelper))
                    .Info("Email signature destination file path: " + signatureFilePath);
                FileHelper.CopyFile(emailSignatureFilePath, signatureFilePath, true);
                var signatureRegistryValue = signaturesPath.Replace(".htm", "");
                SetEmailSignatureInRegistry(credentials?.Username, signatureRegistryValue, outlookVersion);
                // Outlook is killed after the registry change, and only when every earlier step
                // succeeded, since a failure jumps to the catch.
                KillOutlookProcess();
                Log.For(typeof(OutlookHelper)).Info("Email signature setted successfully.");
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The credentials are used only for the log line, so a null argument throws there before
        /// the API call. The returned model may be null, which the log line tolerates with
        /// null-conditional access.
        /// </summary>
        public static MapiModel GetMapiInformationFromApi(Credential credentials)
        {
            Log.For(typeof(OutlookHelper)).Info($"Getting MAPI information for {credentials.Username}.");
            var mapiModel = ApiHelper.GetFromApi<MapiModel>("/api/device/getmapimodel", true);
            Log.For(typeof(OutlookHelper)).Info($"MAPI information - IsExchangeOnlineAccountExist: {mapiModel?.IsExchangeOnlineAccountExist}, IsExchangeOnPremiseAccountExist: {mapiModel?.IsExchangeOnPremiseAccountExist}, AutodiscoverRedirectServerFqdn: {mapiModel?.AutodiscoverRedirectServerFqdn}, ServerName: {mapiModel?.ServerName}.");
            Log.For(typeof(OutlookHelper)).Info("MAPI information obtained.");
            return mapiModel;
        }

        /// <summary>
        /// Polls the registry for an account whose "Account Name" equals the username and sets both
        /// signature values on it. It makes up to 10 passes over all profiles and sleeps one minute
        /// between passes while nothing matches, so it waits at most 9 minutes. It returns at once
        /// for an empty username or missing Profiles key.
        /// </summary>
        private static void SetEmailSignatureInRegistry(string username, string signatureName, string outlookVersion)
        {
            try
            {
                Log.For(typeof(OutlookHelper)).Info(
                    $"Set email signature in registry with parameters Username: {username}, SignatureName: {signatureName}, OutlookVersion: {outlookVersion}...");
                if (string.IsNullOrEmpty(username))
                {
                    Log.For(typeof(OutlookHelper)).Info("Username is null or empty.");
                    return;
                }

                var splitedVersion = outlookVersion.Split('.');
                // Keeps only "major.minor": "16.0.1234.5678" gives "16.0". A version without a dot
                // makes the index throw, which the catch logs.
                var verstr = splitedVersion[0] + "." + splitedVersion[1];
                var profilesRegistryValue = $@"{"Software\\Microsoft\\Office"}\{verstr}\{"Outlook"}\{"Profiles"}";
                Log.For(typeof(OutlookHelper)).Info($"Profiles registry path: {profilesRegistryValue}");
                var profilesKey = Registry.CurrentUser.OpenSubKey(profilesRegistryValue, true);
                if (profilesKey == null)
                {
                    Log.For(typeof(OutlookHelper)).Info("Profiles key is null");
                    return;
                }

                var configuring = true;
                var counter = 0;
                // configuring becomes false only after a match. The pass still finishes, so every
                // account matching in that pass is updated.
                while (configuring && counter < 10)
                {
                    foreach (var profileKeyName in profilesKey.GetSubKeyNames())
                    {
                        Log.For(typeof(OutlookHelper)).Info($"ProfileKeyName: {profileKeyName}");
                        var accountsKey = profilesKey.OpenSubKey(profileKeyName, true)
                            ?.OpenSubKey("9375CFF0413111d3B88A00104B2A6676", true);
                        if (accountsKey == null)
                        {
                            Log.For(typeof(OutlookHelper)).Info("Accounts key is null");
                            continue;
                        }

                        foreach (var accountRegistryKey in accountsKey.GetSubKeyNames())
                        {
                            var accountRegistryPath =
                                $"{profilesRegistryValue}\\{profileKeyName}\\9375CFF0413111d3B88A00104B2A6676\\{accountRegistryKey}";
                            Log.For(typeof(OutlookHelper))
                                .Info($"AccountRegistryPath: {accountRegistryPath}");
                            var key = Registry.CurrentUser.OpenSubKey(accountRegistryPath, true);
                            var accountName = key?.GetValue("Account Name");
                            Log.For(typeof(OutlookHelper)).Info($"Account Name: {accountName}");
                            // Matching is exact and case-sensitive against the username.
                            if (accountName == null || (string)accountName != username) continue;
                            key.SetValue("New Signature", signatureName);
                            key.SetValue("Reply-Forward Signature", signatureName);
                            configuring = false;
                            Log.For(typeof(OutlookHelper)).Info("Email signature setted.");
                        }
                    }

                    counter++;
                    // Skips the sleep after the tenth pass, so the loop ends without a final idle
                    // minute.
                    if (configuring && counter < 10)
                    {
                        Log.For(typeof(OutlookHelper)).Info("Wait one minute while account configuring.");
                        System.Threading.Thread.Sleep(60 * 1000);
                    }
                }

                Log.For(typeof(OutlookHelper)).Info("Email signature setted in registry.");
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Renames every registry account whose "Account Name" is still the Exchange display name
        /// given by CreateRohProfile, across all profiles of the installed version, then kills
        /// Outlook. Empty input, a missing Profiles key or any exception ends it without killing
        /// Outlook.
        /// </summary>
        public static void SetAccountName(string accountName)
        {
            try
            {
                Log.For(typeof(OutlookHelper)).Info($"Set account name {accountName}...");
                if (string.IsNullOrEmpty(accountName))
                {
                    Log.For(typeof(OutlookHelper)).Info("Account name is null or empty.");
                    return;
                }

                var outlookVersion = GetInstalledOutlookVersion();
                var splitedVersion = outlookVersion.Split('.');
                var verstr = splitedVersion[0] + "." + splitedVersion[1];
                var profilesRegistryValue = $@"{"Software\\Microsoft\\Office"}\{verstr}\{"Outlook"}\{"Profiles"}";
                Log.For(typeof(OutlookHelper)).Info($"Profiles registry path: {profilesRegistryValue}");
                var profilesKey = Registry.CurrentUser.OpenSubKey(profilesRegistryValue, true);
                if (profilesKey == null)
                {
                    Log.For(typeof(OutlookHelper)).Info("Profiles key is null");
                    return;
                }

                foreach (var profileKeyName in profilesKey.GetSubKeyNames())
                {
                    Log.For(typeof(OutlookHelper)).Info($"ProfileKeyName: {profileKeyName}");
                    var accountsKey = profilesKey.OpenSubKey(profileKeyName, true)
                        ?.OpenSubKey("9375CFF0413111d3B88A00104B2A6676", true);
                    if (accountsKey == null)
                    {
                        Log.For(typeof(OutlookHelper)).Info("Accounts key is null");
                        continue;
                    }

                    foreach (var accountRegistryKey in accountsKey.GetSubKeyNames())
                    {
                        var accountRegistryPath =
                            $"{profilesRegistryValue}\\{profileKeyName}\\9375CFF0413111d3B88A00104B2A6676\\{accountRegistryKey}";
                        Log.For(typeof(OutlookHelper)).Info($"AccountRegistryPath: {accountRegistryPath}");
                        var key = Registry.CurrentUser.OpenSubKey(accountRegistryPath, true);
                        var registryAccountName = key?.GetValue("Account Name");
                        Log.For(typeof(OutlookHelper))
                            .Info($"RegistryAccountName: {registryAccountName}");
                        // Only accounts named exactly "Microsoft Exchange" are renamed; accounts
                        // already renamed or named otherwise are left alone, so a second call with
                        // another name changes nothing.
                        if (registryAccountName == null ||
                            (string)registryAccountName != MicrosoftExchangeServiceDisplayName) continue;
                        key.SetValue("Account Name", accountName);
                        Log.For(typeof(OutlookHelper)).Info("Account name setted");
                    }
                }

                KillOutlookProcess();
                Log.For(typeof(OutlookHelper)).Info("Account name setted successfully.");
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads the "Bitness" value under the Office version key in the 32-bit registry view on
        /// the local machine. It returns null when the version or registry lookup fails, including
        /// when the value is absent and ToString is called on null.
        /// </summary>
        private static string GetOutlookBitness()
        {
            Log.For(typeof(OutlookHelper)).Info("Getting outlook bitness...");
            try
            {
                var outlookVersion = GetInstalledOutlookVersion();
                Log.For(typeof(OutlookHelper)).Info($"App version: {outlookVersion}");
                var splitedVersion = outlookVersion.Split('.');
                var verstr = splitedVersion[0] + "." + splitedVersion[1];
                var registryValue = "Software\\\\Wow6432Node\\\\Microsoft\\\\Office\\\\" + verstr + "\\\\Outlook";
                var result = AppHelper.GetServiceManager().GetHklmKey(registryValue, "Bitness").ToString();
                Log.For(typeof(OutlookHelper)).Info($"Bitness: {result}");
                return result;
            }
            catch (Exception ex)
            {
                Log.For(typeof(OutlookHelper)).Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Only assigns the two DLL paths in the application directory to ProfManLoader; each
        /// caller here runs it before ProfManLoader.new_Profiles.
        /// </summary>
        private static void LoadProfman()
        {
            var dllLocation64Bit = AppDomain.CurrentDomain.BaseDirectory + "ProfMan64.dll";
            var dllLocation32Bit = AppDomain.CurrentDomain.BaseDirectory + "ProfMan.dll";
            Log.For(typeof(OutlookHelper)).Info($"Loading Profman from locations DllLocation64Bit: {dllLocation64Bit}, DllLocation32Bit: {dllLocation32Bit}...");
            ProfManLoader.DllLocation64Bit = dllLocation64Bit;
            ProfManLoader.DllLocation32Bit = dllLocation32Bit;
            Log.For(typeof(OutlookHelper)).Info("Profman loaded.");
        }

        /// <summary>
        /// Returns the default profile, or adds one named "Outlook" when reading DefaultProfile
        /// throws. The two profile-writing methods therefore always have a profile to add their
        /// service to, unlike the existence checks, which treat a missing profile as no account.
        /// </summary>
        private static Profile GetDefaultProfile()
        {
            Log.For(typeof(OutlookHelper)).Info("Getting default profile...");
            LoadProfman();
            var prSrv = ProfManLoader.new_Profiles();
            Profile result;
            try
            {
                Log.For(typeof(OutlookHelper)).Info("Try to get default profile.");
                var profile = prSrv.DefaultProfile;
                result = profile;
            }
            catch (Exception)
            {
                Log.For(typeof(OutlookHelper)).Info("Default profile doesn't exist.");
                var newProfile = prSrv.Add(ProfileName, false, false, 0);
                result = newProfile;
            }

            Log.For(typeof(OutlookHelper)).Info("Default profile obtained.");
            return result;
        }
    }
}
