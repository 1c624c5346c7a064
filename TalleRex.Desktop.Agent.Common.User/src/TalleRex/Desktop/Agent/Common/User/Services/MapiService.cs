/*
 * Drives creation of an Outlook Exchange account for the signed-in user. StartEmailCreatingProcess
 * checks the MAPI profile setting, refreshes stored credentials and runs the communication process
 * with the "Email" parameter for the bitness Outlook reports. CreateEmailAccount gets account
 * flags from the server API, requires Outlook 16 or newer, parses the profile type and cache mode
 * from settings and checks autodiscover DNS with nslookup. Only then does it replace old accounts,
 * create the new one and apply the cache mode. Errors in both entry points are logged and not
 * rethrown.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Redemption;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class MapiService : Singleton<MapiService>
    {
        /// <summary>
        /// Compared with the text GetOutlookBitness returns; any other value counts as unknown
        /// bitness.
        /// </summary>
        private const string OutlookX86Bitness = "x86";
        private const string OutlookX64Bitness = "x64";

        private MapiService()
        {
        }

        /// <summary>
        ///     Starting email profile creating task.
        /// </summary>
        public void StartEmailCreatingProcess()
        {
            Log.Info("Starting email creating process...");

            try
            {
                // When MapiProfileEnabled is false nothing else runs, not even the credential
                // refresh.
                var mapiProfileEnabled = SettingsHelper.Get<bool>(Singleton<CommonSettings>.Inst, CommonSettingKeys.MapiProfileEnabled);
                if (!mapiProfileEnabled)
                {
                    Log.Info("MAPI Profile disabled.");
                    return;
                }

                // Stored credentials go to the credential service before any communication process
                // is run.
                RefreshOutlookCredentials();

                // Check outlook bitness
                var officeBitness = Singleton<OutlookService>.Inst.GetOutlookBitness();

                // x64 outlook doesn't expose MAPI for us, so we need to run Agent for x64 architecture for email creation.
                var serviceManager = Singleton<ServiceManagerProvider>.Inst.GetServiceManager();
                // For a known bitness exactly one synchronous run is made, and the first argument
                // selects the x64 run only when Outlook reports x64.
                var parameter = "Email";
                if (officeBitness == OutlookX86Bitness || officeBitness == OutlookX64Bitness)
                    serviceManager.RunCommunication(officeBitness != OutlookX86Bitness, parameter, androidCommunication: false, isRunAsync: false);
                else
                {
                    // Unknown bitness: the x86 run starts asynchronously and the x64 run then runs
                    // synchronously, so both are tried.
                    serviceManager.RunCommunication(false, parameter, androidCommunication: false, isRunAsync: true);
                    serviceManager.RunCommunication(true, parameter, androidCommunication: false, isRunAsync: false);
                }
            }
            catch (Exception ex)
            {
                // A failure here, including a settings read, is logged and swallowed, and the
                // "started" message below is still written.
                Log.Error(ex, ex.Message);
            }

            Log.Info("Email creating process started.");
        }


        /// <summary>
        ///     Create email account in current Windows user.
        /// </summary>
        public void CreateEmailAccount()
        {
            try
            {
                Log.Info("Creating Email account...");

                // The username is null when no credentials are stored.
                var credentials = UserSettingsHelper.GetCredentials(Singleton<UserSettings>.Inst, UserSettingKeys.TalleRexCredentias);
                var username = credentials?.Username;

                var mapiModel = GetMapiInformationFromApi(username);
                if (mapiModel is null)
                {
                    Log.Info("MapiModel equals null.");
                    return;
                }

                // Stops when the server reports neither account type.
                if (!mapiModel.IsExchangeOnPremiseAccountExist && !mapiModel.IsExchangeOnlineAccountExist)
                {
                    Log.Info("User doesn't have any account.");
                    return;
                }

                // Check Outlook installed or not.
                var isOutlookInstalled = Singleton<OutlookService>.Inst.IsOutlookInstalled();
                if (!isOutlookInstalled)
                {
                    Log.Info("Outlook doesn't installed.");
                    return;
                }

                // Getting Outlook version.
                var outlookVersion = new Version(Singleton<OutlookService>.Inst.GetInstalledOutlookVersion());

                // Checking is Outlook 16.
                if (outlookVersion.Major < 16)
                {
                    Log.Info($"Outlook {Singleton<OutlookService>.Inst.GetInstalledOutlookVersion()} doesn't support. Only 16+");
                    return;
                }

                var mapiProfileType = SettingsHelper.Get<string>(Singleton<CommonSettings>.Inst, CommonSettingKeys.ProfileType);
                Log.Info($"ProfileType - {mapiProfileType}");
                // Enum.Parse throws when the setting names no MapiProfiles member, and the catch
                // logs it.
                var desiredProfileType = (MapiProfiles)Enum.Parse(typeof(MapiProfiles), mapiProfileType);
                // Any parsed value other than OnPrem counts as Online. Example: OnPrem for
                // username u gives not-desired Online and display name "u - OnPrem".
                var notDesiredProfileType = desiredProfileType == MapiProfiles.OnPrem ? MapiProfiles.Online : MapiProfiles.OnPrem;
                var accPostfix = desiredProfileType == MapiProfiles.OnPrem ? " - OnPrem" : " - Online";
                var profileDisplayName = username + accPostfix;

                var cacheMode = SettingsHelper.Get<string>(Singleton<CommonSettings>.Inst, CommonSettingKeys.ExchangeCache);
                Log.Info($"ExchangeCache - {cacheMode}");
                var exchangeCache = (MapiExchangeCache)Enum.Parse(typeof(MapiExchangeCache), cacheMode);

                // The desired record must resolve and the other must not: for OnPrem the SRV
                // lookup must match and the CNAME lookup must fail.
                if (!IsDnsCorrect(username, desiredProfileType) || IsDnsCorrect(username, notDesiredProfileType))
                {
                    Log.Info("DNS is incorrect for user's domain. Make sure you added SRV _autodiscovery._tcp (for OnPrem) or CNAME autodiscover (for o365). Only one record is possible at one time.");
                    return;
                }

                CreateOutlook2016Account(mapiModel, username, exchangeCache, profileDisplayName);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CreateEmailAccount");
            }

            // Reached after account creation or after a caught exception, but not after the early
            // returns above.
            Log.Info("Wait one minute to avoid mso20win32client.dll exception.");
            Thread.Sleep(TimeSpan.FromMinutes(1));
        }

        private void CreateOutlook2016Account(
            MapiModel mapiModel,
            string username,
            MapiExchangeCache exchangeCache,
            string profileDisplayName
            )
        {
            // Looks for an existing account by the display name made from username and profile
            // type.
            var is2016AccountExist = Singleton<OutlookProfileService>.Inst.Is2016AccountExist(profileDisplayName);

            // The caller has already returned when both flags are false, so here this comes down
            // to whether no account with that name exists.
            var shouldBeAdded = CheckOutlook2016AccountShouldBeAdded(mapiModel, is2016AccountExist);

            if (shouldBeAdded)
            {
                Log.Info("Outlook should be closed.");
                // Outlook is closed before old accounts are deleted and the new one is created,
                // and the cache mode is set before Outlook starts again.
                Singleton<OutlookService>.Inst.CloseOutlook();
                Singleton<OutlookProfileService>.Inst.DeleteOldAccounts(username);
                Singleton<OutlookProfileService>.Inst.CreateOutlook2016Account(username);
                Singleton<OutlookProfileService>.Inst.SetExchageCache(username, exchangeCache);
                Singleton<OutlookService>.Inst.StartOutlook();
                // The one-minute wait comes after Outlook starts and before the account is renamed
                // to the display name.
                Thread.Sleep(TimeSpan.FromMinutes(1));
                Singleton<OutlookProfileService>.Inst.SetAccountName(profileDisplayName);

                // If Outlook is running after the rename, StartOutlook is called again.
                if (Singleton<OutlookService>.Inst.IsOutlookRunning())
                {
                    Singleton<OutlookService>.Inst.StartOutlook();
                }

                Log.Info("Mapi profile is created.");
            }
            else
            {
                Log.Info("Don't have an account to create");
                // With no new account, the cache mode is still applied for this username.
                Singleton<OutlookProfileService>.Inst.SetExchageCache(username, exchangeCache);
            }
        }

        private bool CheckOutlook2016AccountShouldBeAdded(MapiModel mapiModel, bool is2016AccountExist)
        {
            return (mapiModel.IsExchangeOnPremiseAccountExist || mapiModel.IsExchangeOnlineAccountExist)
                && !is2016AccountExist;
        }

        private void RefreshOutlookCredentials()
        {
            Log.Info("RefreshOutlookCredentials");

            // Nothing happens when no credentials are stored; otherwise the username serves as
            // both the account and the service account name, enabled.
            var credentials = UserSettingsHelper.GetCredentials(Singleton<UserSettings>.Inst, UserSettingKeys.TalleRexCredentias);
            if (credentials != null)
            {
                Singleton<CredentialService>.Inst
                    .CreateOrUpdate(username: credentials.Username, credentialsTypeModel: CredentialTypeModel.MapiProfile, serviceAccountName: credentials.Username, serviceAccountPassword: credentials.Password, isEnabled: true);
            }
        }

        /// <summary>
        ///     Get existed accounts for user.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <returns>Returns model with flags of existed accounts.</returns>
        private MapiModel GetMapiInformationFromApi(string username)
        {
            Log.Info($"Getting MAPI information for {username}.");
            // The request carries no user argument, so username is used only in the log lines. The
            // result may be null, and the caller checks for that.
            var mapiModel = Singleton<UserApiService>.Inst.GetFromApi<MapiModel>("/api/v2/device/GetMapiModel", null);

            Log.Info($"MAPI information - IsExchangeOnlineAccountExist: {mapiModel?.IsExchangeOnlineAccountExist}, IsExchangeOnPremiseAccountExist: {mapiModel?.IsExchangeOnPremiseAccountExist}, AutodiscoverRedirectServerFqdn: {mapiModel?.AutodiscoverRedirectServerFqdn}, ServerName: {mapiModel?.ServerName}.");
            Log.Info("MAPI information obtained.");
            return mapiModel;
        }

        /// <summary>
        ///     Check is Exchange dns profile added.
        ///     <param name="email">User email.</param>
        ///     <returns>Return dns check status.</returns>
        /// </summary>
        private bool IsDnsCorrect(string email, MapiProfiles mapiProfile)
        {
            Log.Info($"IsDnsCorrect for {email} and profile {mapiProfile}");

            // Takes the text after the first '@': "x@d" gives "d". A value with no '@' makes the
            // index throw.
            var domain = email.Split('@')[1];
            // The domain is appended to the nslookup arguments, so only letters, digits, dots and
            // hyphens are accepted; any other character returns false.
            if (!Regex.IsMatch(domain, @"^[A-Za-z0-9.-]+$"))
            {
                Log.Info("Domain contains invalid characters.");
                return false;
            }

            var onPremSrv = "-q=SRV _autodiscover._tcp." + domain;
            var onlineSrv = "-q=CNAME autodiscover." + domain;

            var result = Singleton<ProcessService>.Inst.StartProcess("nslookup",
                mapiProfile == MapiProfiles.OnPrem ? onPremSrv : onlineSrv,
                ProcessWindowStyle.Hidden, true, false, true);

            // Success is a case-sensitive substring match: nslookup prints "svr hostname" in an
            // SRV answer and "canonical name" in a CNAME answer.
            return result.Contains(mapiProfile == MapiProfiles.OnPrem ? "svr hostname" : "canonical name");
        }
    }
}
