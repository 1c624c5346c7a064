/*
 * Creates, finds, renames and removes Exchange accounts in the user's Outlook mail profile, and
 * sets their cached mode. Profile edits go through ProfMan: GetDefaultProfile loads its DLLs from
 * the application directory and opens or creates the default profile. DeleteOldAccounts and
 * CreateOutlook2016Account then walk that profile's 1-based service and provider collections.
 * Is2016AccountExist and SetAccountName read and write the Outlook profile registry keys yielded
 * by the lazy GetServiceRegistryKeys. SetExchageCache loads Redemption the same way and changes
 * the cache settings of the mailbox store whose name matches the email.
 */
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.User.Model;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Microsoft.Win32;
using Redemption;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class OutlookProfileService : Singleton<OutlookProfileService>
    {
        /// <summary>
        /// Name given to the profile that GetDefaultProfile creates when no default profile exists.
        /// </summary>
        private const string ProfileName = @"Outlook";
        private const string MicrosoftExchangeServiceName = @"MSEMS";
        /// <summary>
        /// Provider resource types used to decide which providers of an Exchange service are read
        /// or written.
        /// </summary>
        private const int MicrosoftExchangeMessageStoreResourceType = 33;
        private const int MicrosoftExchangeDirectoryServiceResourceType = 35;
        private const int MicrosoftExchangeTransportResourceType = 36;
        /// <summary>
        /// Property tags in a provider's profile section; CreateOutlook2016Account writes the email
        /// into both, and GetServicesToDelete reads both to match an account.
        /// </summary>
        private const int PrProfileUserSmtpEmailAddressW = 0x6641001F;
        private const int PrDisplayNameW = 0x3001001F;

        private OutlookProfileService() { }

        /// <summary>
        /// Returns true when any account key under any Outlook profile has an Account Name equal,
        /// case-sensitively, to profileDisplayName. FirstOrDefault stops the lazy registry walk at
        /// the first match.
        /// </summary>
        public bool Is2016AccountExist(string profileDisplayName)
        {
            Log.Info(@"Check if 2016 account already exist...");
            Log.Info($@"profileDisplayName: {profileDisplayName}");
            var serviceKey = GetServiceRegistryKeys(profileDisplayName)?.FirstOrDefault();
            if (serviceKey == null)
            {
                Log.Info(@"2016 account doesn't exist.");
                return false;
            }

            Log.Info(@"2016 account exist.");
            return true;
        }

        /// <summary>
        /// Removes from the default profile every Exchange service whose account matches email, as
        /// decided by GetServicesToDelete. Services of other kinds are never touched.
        /// </summary>
        public void DeleteOldAccounts(string email)
        {
            Log.Info($@"DeleteOldAccounts for {email}...");
            var profile = GetDefaultProfile();

            var services = profile.Services;
            var servicesToDelete = new List<int>();
            // ProfMan collections are 1-based, so the indices run from 1 to Count.
            for (var i = 1; i <= services.Count; i++)
            {
                var service = services[i];

                if (service.ServiceName == MicrosoftExchangeServiceName)
                {
                    servicesToDelete.AddRange(GetServicesToDelete(service, email, i));
                }
            }

            // Deleting from the highest index down keeps the lower indices still waiting for
            // deletion valid. With matches at 2 and 5, deleting 2 first would shift the old 5 down
            // to 4.
            servicesToDelete.OrderByDescending(i => i).ToList().ForEach(i =>
            {
                Log.Info($@"Deleting service {i}.");
                services.Delete(i);
            });

            if (!servicesToDelete.Any())
            {
                Log.Info(@"No services to delete.");
            }

            Log.Info(@"DeleteOldAccounts is finished");
        }

        /// <summary>
        /// Adds an Exchange service named by email to the default profile, which is created if
        /// needed. It then writes the email as both the SMTP address and the display name of every
        /// provider except the directory and transport ones, so the message store provider is
        /// included.
        /// </summary>
        public void CreateOutlook2016Account(string email)
        {
            Log.Info($@"Creating Outlook 2016 account - {email}...");
            var profile = GetDefaultProfile();
            var service = profile.Services.Add(MicrosoftExchangeServiceName, email, false, 0);

            var providers = service.Providers;
            for (var i = 1; i <= providers.Count; i++)
            {
                var provider = service.Providers[i];
                if (provider.ResourceType != MicrosoftExchangeDirectoryServiceResourceType
                    && provider.ResourceType != MicrosoftExchangeTransportResourceType)
                {
                    var profSect = provider.ProfSect;
                    profSect[PrProfileUserSmtpEmailAddressW] = email;
                    profSect[PrDisplayNameW] = email;
                }
            }

            Log.Info(@"Outlook 2016 account created.");
        }

        /// <summary>
        /// Renames every registry account whose Account Name is Microsoft Exchange to
        /// profileDisplayName, which is what Is2016AccountExist later looks for, and then closes
        /// Outlook. Errors are logged and not rethrown.
        /// </summary>
        public void SetAccountName(string profileDisplayName)
        {
            try
            {
                // ToList runs the lazy registry walk once, before any value is written, and
                // supplies the count for the log.
                var outlookExchangeServices = GetServiceRegistryKeys(@"Microsoft Exchange").ToList();
                outlookExchangeServices.ForEach(k => k.SetValue(@"Account Name", profileDisplayName));
                Log.Info($@"Account name setted for {outlookExchangeServices.Count} services");
                Singleton<OutlookService>.Inst.KillOutlookProcess();

                Log.Info(@"Account name setted successfully.");
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Returns either an empty list or a single entry holding index, because the break stops at
        /// the first matching provider. Directory, message store and transport providers are
        /// skipped, and a provider without an SMTP address never matches. The display name must
        /// equal email exactly; the SMTP address is compared ignoring case.
        /// </summary>
        private IList<int> GetServicesToDelete(ProfMan.Service service, string email, int index)
        {
            var toDelete = new List<int>();
            var providers = service.Providers;
            for (var i = 1; i <= providers.Count; i++)
            {
                var provider = providers[i];
                if (provider.ResourceType != MicrosoftExchangeDirectoryServiceResourceType
                    && provider.ResourceType != MicrosoftExchangeMessageStoreResourceType
                    && provider.ResourceType != MicrosoftExchangeTransportResourceType)
                {
                    var accountName = provider.ProfSect[PrDisplayNameW];
                    var accountEmail = provider.ProfSect[PrProfileUserSmtpEmailAddressW]?.ToString();
                    if (accountEmail != null && ((string)accountName == email || string.Equals(accountEmail, email, StringComparison.OrdinalIgnoreCase)))
                    {

                        Log.Info($@"Service {index} - {service.DisplayName} ({service.UID}) will be deleted.");
                        toDelete.Add(index);
                        break;
                    }
                }
            }

            return toDelete;
        }

        /// <summary>
        /// As an iterator, this runs, logging included, only when it is enumerated. Keys are opened
        /// writable so that callers can set values on what it yields.
        /// </summary>
        private IEnumerable<RegistryKey> GetServiceRegistryKeys(string accountName)
        {
            Log.Info(@"GetServiceRegistryKeys for service " + accountName);
            // The version string needs at least two dot-separated parts; a.b.c.d gives a.b and the
            // path Software\Microsoft\Office\a.b\Outlook\Profiles.
            var installedVersion = Singleton<OutlookService>.Inst.GetInstalledOutlookVersion().Split('.');
            var version = $"{installedVersion[0]}.{installedVersion[1]}";
            var profilesRegistryPath = $@"Software\Microsoft\Office\{version}\Outlook\Profiles";
            Log.Info("Profiles registry path: " + profilesRegistryPath);
            var profilesKey = Registry.CurrentUser.OpenSubKey(profilesRegistryPath, true);
            if (profilesKey == null)
            {
                Log.Info(@"Profiles key is null");
                yield break;
            }

            foreach (var profileKeyName in profilesKey.GetSubKeyNames())
            {
                Log.Info("ProfileKeyName: " + profileKeyName);
                // Profiles without this subkey have no accounts to check and are skipped.
                var accountsKey = profilesKey.OpenSubKey(profileKeyName, true)?.OpenSubKey("9375CFF0413111d3B88A00104B2A6676", true);
                if (accountsKey == null)
                {
                    Log.Info(@"Accounts key is null");
                    continue;
                }

                foreach (var accountKeyName in accountsKey.GetSubKeyNames())
                {
                    var accountRegistryPath = $@"{profilesRegistryPath}\{profileKeyName}\9375CFF0413111d3B88A00104B2A6676\{accountKeyName}";
                    Log.Info("AccountRegistryPath: " + accountRegistryPath);
                    var accountKey = Registry.CurrentUser.OpenSubKey(accountRegistryPath, true);

                    var accountNameObj = accountKey?.GetValue(@"Account Name");
                    Log.Info($@"Account Name: {accountNameObj}");

                    // Missing values and values that are not strings never match, and the
                    // comparison is ordinal and case-sensitive.
                    if (accountNameObj is string && (string)accountNameObj == accountName)
                    {
                        Log.Info(@"Service found in registry");
                        yield return accountKey;
                    }
                }
            }
        }

        /// <summary>
        /// Points the ProfMan loader at the application directory. It must run before any ProfMan
        /// object is created, which is why GetDefaultProfile calls it first.
        /// </summary>
        private void LoadProfMan()
        {
            Singleton<ProfManLoaderService>.Inst.SetDllDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Log.Info(@"Loading Profman from locations 64: " + Singleton<ProfManLoaderService>.Inst.DllLocation64Bit + ", 32: " + Singleton<ProfManLoaderService>.Inst.DllLocation32Bit + @"...");
        }

        private ProfMan.Profile GetDefaultProfile()
        {
            Log.Info(@"Getting default profile...");
            LoadProfMan();
            var profiles = Singleton<ProfManLoaderService>.Inst.new_Profiles();
            ProfMan.Profile profile;

            try
            {
                Log.Info(@"Try to get default profile.");
                // Reading DefaultProfile throws when no default profile exists, and that case
                // falls through to creating one named Outlook.
                profile = profiles.DefaultProfile;
            }
            catch (Exception)
            {
                Log.Info(@"Default profile doesn't exist.");
                profile = profiles.Add(ProfileName, false, false, 0);
            }

            Log.Info(@"Default profile obtained.");
            return profile;
        }

        /// <summary>
        /// ServerDefault means the mailbox is left alone, so the method returns before Redemption
        /// is even loaded. Otherwise it logs on with no arguments and updates the Exchange mailbox
        /// store whose name equals email, ignoring case. All errors are logged and not rethrown.
        /// </summary>
        public void SetExchageCache(string email, MapiExchangeCache cacheType)
        {
            try
            {
                Log.Info($@"SetExchageCache {cacheType} for account {email}");
                if (cacheType == MapiExchangeCache.ServerDefault)
                {
                    return;
                }

                LoadRedemption();
                var oSession = Singleton<RedemptionLoaderService>.Inst.new_RDOSession();
                oSession.Logon();

                foreach (RDOStore store in oSession.Stores)
                {
                    // This try inside the loop keeps one failing store from stopping the rest.
                    try
                    {
                        // Stores that are not Exchange mailboxes, or that have no name, cannot
                        // match email and are passed over.
                        if (!(store is RDOExchangeMailboxStore mailbox) || mailbox.Name == null)
                        {
                            continue;
                        }

                        Log.Info($@"Mail account {mailbox.Name}");
                        if (string.Equals(mailbox.Name, email, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var statusModel = new OutlookExchangeCacheModel(mailbox, cacheType);
                            
                            Log.Info($@"Mail account {mailbox.Name} has {statusModel.ToOriginalString()}");
                            // The new values come from OutlookExchangeCacheModel, and the three
                            // properties are written only when HasChanges returns true.
                            if (!statusModel.HasChanges())
                            {
                                Log.Info("Mail account doesn't have changes");
                                continue;
                            }

                            mailbox.IsCached = statusModel.NewIsCached;
                            mailbox.DaysToKeepOffline = statusModel.NewDaysToKeepOffline;
                            mailbox.MonthsToKeepOffline = statusModel.NewMonthsToKeepOffline;
                            
                            Log.Info($@"Mail account changed to {statusModel.ToNewString()}");
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, $@"Error on store {store.Name}");

                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, $@"SetExchageCache");
            }
        }

        /// <summary>
        /// Same loading step as LoadProfMan, here for the Redemption library that SetExchageCache
        /// uses.
        /// </summary>
        private void LoadRedemption()
        {
            Singleton<RedemptionLoaderService>.Inst.SetDllDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Log.Info(@"Loading Redemption from locations 64: " + Singleton<RedemptionLoaderService>.Inst.DllLocation64Bit + ", 32: " + Singleton<RedemptionLoaderService>.Inst.DllLocation32Bit + @"...");
        }
    }
}
