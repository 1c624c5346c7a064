using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.Providers.Base.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public bool CheckGuidApiKeyAccess(Guid deviceGuid, string apiKey)
        {
            return CheckGuidApiKeyAccessAndGetOrgItemId(deviceGuid, apiKey).HasValue;
        }

        /// <summary>
        /// The org the device belongs to after enforcing the caller's org access. Returns null if the org id is absent or the caller has no access to it.
        /// </summary>
        private int? OrgItemIdIfAccessible(int? orgItemId)
        {
            return orgItemId.HasValue && CanAccessOrg(orgItemId.Value) ? orgItemId : null;
        }

        /// <summary>
        /// Authenticates a device by its guid and API key, returning the org item id of the device or null if the credentials are invalid or the caller has no access to the device's org.
        /// </summary>
        /// <param name="deviceGuid">The guid of the device.</param>
        /// <param name="apiKey">The API key of the device.</param>
        /// <returns>The org item id of the device, or null if credentials are invalid or the caller has no access.</returns>
        public int? CheckGuidApiKeyAccessAndGetOrgItemId(Guid deviceGuid, string apiKey)
        {
            // A null or empty key is refused before any access check, cache lookup or database
            // read, so it never reaches the constant-time comparison or forms a cache key.
            if (string.IsNullOrEmpty(apiKey))
            {
                return null;
            }

            // This runs before the cache lookup, so a cached hit still goes through the caller's
            // basic access check; only the org-level check is left to OrgItemIdIfAccessible.
            _securityContext.CheckAccess();

            // The API key is the device's bearer token and this runs before the caller's org access is established, so the
            // lookup is cached: only hashes ever sit in server memory, never a key. The org access check itself stays per
            // request (OrgItemIdIfAccessible) as the cache key does not name the caller.
            var cacheKey = "DeviceApiKeyAccess:" + deviceGuid.ToString("N") + ":" + ConstantTime.Fingerprint(apiKey);

            // A cached null means a known miss and is returned as null; OrgItemIdIfAccessible
            // passes null through unchanged, so a miss answers the same way whether it came from
            // the cache or the database.
            if (_agentHotPathCache.TryGetValue(cacheKey, out int? cachedDeviceId))
            {
                return OrgItemIdIfAccessible(cachedDeviceId);
            }

            try
            {
                using (var dbContext = _dbContextFactory.Create())
                {
                    // The API key is encrypted at rest, so it cannot be matched in SQL - the candidate
                    // device's key is decrypted in memory and compared in constant time, against the guid-filtered device
                    // alone rather than the whole fleet.
                    var deviceRecord = dbContext.OpenCryptoKey(x => x.Device
                        .Where(d => d.Guid == deviceGuid && !d.Deleted)
                        .AsNoTracking()
                        .Select(MapDeviceInfoLiteApiKey())
                        .ToList())
                        .FirstOrDefault(d => ConstantTime.AreEqual(d.ApiKey, apiKey));

                    // No row matches when the guid is unknown, the device is deleted, or the
                    // decrypted key differs from the supplied one. All three cases look the same
                    // to the caller.
                    if (deviceRecord == null)
                    {
                        // A miss is cached too, for a shorter time than a hit, so a guid that
                        // does not exist cannot make the device look up its key on every request.
                        _agentHotPathCache.Set(cacheKey, (int?)null, TimeSpan.FromSeconds(30));
                        return null;
                    }

                    // The device's org item id is cached before the org access check, so a later
                    // caller with different org access still gets its own check on a cache hit.
                    _agentHotPathCache.Set(cacheKey, (int?)deviceRecord.ItemId, TimeSpan.FromSeconds(60));

                    return OrgItemIdIfAccessible(deviceRecord.ItemId);
                }
            }
            catch (Exception ex)
            {
                // Lookup and decryption failures are logged under their own task and then
                // rethrown, so a database fault is never mistaken for a wrong key.
                using (_taskManager.StartTask("WINDOWS_AGENT", "Check_Login_Guid_Access"))
                {
                    // Log the device and the key's length - never the key itself
                    new { deviceGuid, apiKeyLength = apiKey?.Length ?? 0 }.WriteVariables(_taskManager);

                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Used by Windows Agent for deployment using GPO where there is no user context
        ///
        /// Login info (login, password) are different for different organizations as login
        /// is domain based and password is security key which is stored in organization general settings
        ///
        /// It is expected that provided login can be in form of email, login, domain name and others
        /// and it should be resolved internally
        /// </summary>
        public bool CheckUserlessCredentials(string login, string password, int? orgItemId, bool throwIfException = false)
        {
            try
            {
                // The login is resolved to an organisation domain first. Every later check keys
                // off domain.ItemId, not off the org id the caller passed.
                var domain = _organizationController.Value.GetOrganizationDomainByDomain(login);

                if (domain == null)
                {
                    WriteUserlessDenial("Domain " + login + " was not found");
                    return false;
                }

                // A supplied org id must agree with the org that owns the domain. A null org id
                // skips this check, and the domain alone decides the org.
                if (orgItemId.HasValue && orgItemId.Value != domain.ItemId)
                {
                    WriteUserlessDenial($"OrgItemId {orgItemId} is not valid (login: {login}, DomainId: {domain.DomainId}, domain OrgItemId: {domain.ItemId})");
                    return false;
                }

                // Resolve the org strictly from the domain, then enforce the caller's org access against it
                if (!CanAccessOrg(domain.ItemId))
                {
                    WriteUserlessDenial($"The caller has no access to the organization of {login} (domain OrgItemId: {domain.ItemId})");
                    return false;
                }

                // Either of two keys is accepted: the userless key or the longer-lived Intune
                // deploy key. Each is checked for being set and unexpired on its own, so an
                // expired userless key does not block a valid Intune key.
                return ValidateUserLessPassword(domain.ItemId, password) || ValidateUserLessLongExpPassword(domain.ItemId, password);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("WINDOWS_AGENT", "CHECK_USERLESS_CREDENTIALS"))
                {
                    _taskManager.WriteError(ex);
                    // By default any failure, including a lookup error, is reported as a denial
                    // (false). Only callers passing throwIfException see the exception.
                    if (throwIfException)
                    {
                        throw;
                    }
                    return false;
                }
            }
        }

        private void WriteUserlessDenial(string message)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "CHECK_USERLESS_CREDENTIALS"))
            {
                _taskManager.WriteWarning(message);
            }
        }

        private bool ValidateUserLessPassword(int itemId, string password)
        {
            var deviceSettings = _organizationController.Value.GetWindowsAgentUserlessKey(itemId);
            if (deviceSettings == null)
            {
                return false;
            }

            // An empty or expired key never matches. Without this check, an empty stored key would
            // compare equal to an empty password.
            if (string.IsNullOrEmpty(deviceSettings.UserlessKey) || deviceSettings.IsUserlessExpired)
            {
                return false;
            }

            return deviceSettings.UserlessKey == password;
        }

        private bool ValidateUserLessLongExpPassword(int itemId, string password)
        {
            var longExpKeyLevelSetting = _organizationController.Value.GetWindowsAgentIntuneDeploySettings(itemId);
            if (longExpKeyLevelSetting == null)
            {
                return false;
            }

            // The same rule applies to the Intune deploy key: an empty or expired one never
            // matches.
            if (string.IsNullOrEmpty(longExpKeyLevelSetting.UserlessKey) || longExpKeyLevelSetting.IsUserlessExpired)
            {
                return false;
            }

            return longExpKeyLevelSetting.UserlessKey == password;
        }

        /// <summary>
        /// The expiry is counted from the moment of the call. For example, OneMonth issued on 31
        /// January lands on the last day of February, because AddMonths clamps to the month's
        /// length. An unknown lifetime value throws rather than yielding a key with no expiry.
        /// </summary>
        private static DateTime GetUserlessExpirationUtc(UserlessKeyLifetime lifeTime)
        {
            switch (lifeTime)
            {
                case UserlessKeyLifetime.TwoDays:
                    return DateTime.UtcNow.AddDays(2);

                case UserlessKeyLifetime.Week:
                    return DateTime.UtcNow.AddDays(7);

                case UserlessKeyLifetime.Month:
                    return DateTime.UtcNow.AddMonths(1);

                case UserlessKeyLifetime.HalfYear:
                    return DateTime.UtcNow.AddMonths(6);

                case UserlessKeyLifetime.Year:
                    return DateTime.UtcNow.AddYears(1);

                default:
                    throw new ArgumentOutOfRangeException("lifeTime");
            }
        }

        public DeviceUserlessCredentials GetUserlessKey(int itemId)
        {
            // Only the org's default domain is used. An org with no default domain yields null and
            // no key is generated.
            var deviceSettings = _organizationController.Value.GetOrganizationDomains(itemId)
                .FirstOrDefault(d => d.IsDefault);
            if (deviceSettings == null)
            {
                return null;
            }

            var credentials = new DeviceUserlessCredentials()
            {
                DomainName = deviceSettings.DomainName,
            };

            var userlessKeySettings = _organizationController.Value.GetWindowsAgentUserlessKey(deviceSettings.ItemId) ?? new();
            // Settings that were never stored fall back to a new settings object with a two-day
            // lifetime, and that same lifetime is used for any key generated below.
            credentials.UserlessKeyLifetime = userlessKeySettings.Lifetime ?? UserlessKeyLifetime.TwoDays;

            // A new key is generated and saved only when there is none or it has expired.
            // Otherwise the stored key is returned, so repeated calls hand out the same key until
            // it expires.
            if (string.IsNullOrEmpty(userlessKeySettings.UserlessKey) || userlessKeySettings.IsUserlessExpired)
            {
                credentials.GenerateNewKey(GetUserlessExpirationUtc(userlessKeySettings.Lifetime ?? UserlessKeyLifetime.TwoDays));
                userlessKeySettings.UserlessKey = credentials.Key;
                userlessKeySettings.UserlessExpiration = credentials.ExpirationUtcTime;
                _organizationController.Value.SetWindowsAgentUserlessKey(itemId: itemId, userlessKeySettings);
            }
            else
            {
                credentials.Key = userlessKeySettings.UserlessKey;
                // This relies on a set, unexpired key always having a stored expiration.
                credentials.ExpirationUtcTime = userlessKeySettings.UserlessExpiration.Value;
            }

            return credentials;
        }

        public void RenewUserlessKey(int itemId, UserlessKeyLifetime lifeTime)
        {
            try
            {
                // Renewal moves only the expiry and lifetime; the key value stays the same.
                var deviceSettings = _organizationController.Value.GetOrganizationDomains(itemId)
                    .FirstOrDefault(d => d.IsDefault);
                var userlessKeySettings = _organizationController.Value.GetWindowsAgentUserlessKey(deviceSettings.ItemId);

                userlessKeySettings.UserlessExpiration = GetUserlessExpirationUtc(lifeTime);
                userlessKeySettings.Lifetime = lifeTime;
                _organizationController.Value.SetWindowsAgentUserlessKey(itemId: itemId, userlessKeySettings);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        public int RepairSettings(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "REPAIR_SETTINGS", taskSource: deviceId))
            {
                try
                {
                    var comand = new RepairSettingsCommand();
                    AddDeviceCommand(deviceId, comand);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public int RebootDevice(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "REBOOT_DEVICE", taskSource: deviceId))
            {
                try
                {
                    var comand = new RebootDeviceCommand();
                    AddDeviceCommand(deviceId, comand);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void RenameDevice(int deviceId, string name)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "RENAME_DEVICE", taskSource: deviceId))
            {
                try
                {
                    var device = GetDeviceLite(deviceId);

                    // A command is queued only when the name actually changes, so repeating the
                    // same name does not send the device a rename.
                    if (device.Name != name)
                    {
                        AddDeviceCommand(deviceId, new SetMachineNameCommand() { Name = name });
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void ReinstallScreenConnectClient(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "REINSTALL_SCREENCONNECT_CLIENT", taskSource: deviceId))
            {
                try
                {
                    var device = GetDeviceLite(deviceId);
                    // The stored ScreenConnect id is cleared before the reinstall command is
                    // queued.
                    _windowsAgentDataProvider.UpdateScreenConnectId(device.Guid, null);
                    AddDeviceCommand(deviceId, new ReinstallScreenConnectClientCommand());
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void ChangeCredentials(int accountId, string userPrincipalName, string password)
        {
            var deviceIds = _windowsAgentDataProvider.GetDevicesByAccountId(accountId);
            // Each device gets its own command. A failure on one device is logged and the loop
            // moves on, so one unreachable device does not stop the rest.
            foreach (var deviceId in deviceIds)
            {
                try
                {
                    // The password is encrypted for the agent before it goes into the command.
                    AddDeviceCommand(deviceId, new ChangeCredentialsCommand() { UserName = userPrincipalName, Password = CryptoUtils.EncryptForAgent(password) });
                    _taskManager.Write($"Successfully send command to device {deviceId}");
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Failed to send command to device {deviceId}");
                }
            }
        }

        public async Task<DiagnosticProfileRecommendation> GetRecommendedDiagnosticProfile(int deviceId, string complaint = null)
        {
            var device = GetDeviceLite(deviceId);
            var now = DateTime.UtcNow;
            DateTime? lastBugcheck = null;
            DateTime? rolledUpUntil = null;

            try
            {
                // The yearly rollup supplies the last bugcheck up to the end of its ingest window.
                // The live read below covers the time after that.
                var summary = await _deviceStatsService.Value.GetYearlyAsync(device.Guid);
                lastBugcheck = DiagnosticProfileAdvisor.LastBugcheck(summary?.CriticalIncidents365d, now);
                rolledUpUntil = summary?.Meta?.IngestWindowEndUtc;
            }
            catch (Exception ex)
            {
                // A missing rollup is not a reason to abort the recommendation: the
                // complaint alone can still pick a profile.
                TalleRex.Base.Log.Log.WriteWarning($"Could not read the yearly rollup of device {deviceId} for a profile recommendation: {ex.Message}");
            }

            // Events after the rollup's ingest window are read live. A rollup that has fallen
            // more than three days behind is not relied on, and the live read then starts two
            // days back.
            var rolledUpUntilUtc = rolledUpUntil.HasValue && rolledUpUntil.Value > now.AddDays(-3)
                ? rolledUpUntil.Value
                : now.AddDays(-2);
            var recentBugcheck = RecentlyReportedBugcheck(device, rolledUpUntilUtc, now);
            // The live result replaces the rollup's only when it is later, so the most recent
            // bugcheck from either source wins.
            if (recentBugcheck.HasValue && (!lastBugcheck.HasValue || recentBugcheck.Value > lastBugcheck.Value))
            {
                lastBugcheck = recentBugcheck;
            }

            // Whether the caller holds the Full send-logs permission is passed in, so the advisor
            // can take it into account when picking a profile.
            return DiagnosticProfileAdvisor.Recommend(_securityContext.HasPeerPerm(PeerPerm.WindowsAgent_SendLogs_Full), complaint, lastBugcheck, now);
        }

        /// <summary>
        /// The most recent bugcheck reported to IoT Hub on or after <paramref name="ingestedSince"/>,
        /// or null when there is none or the stream cannot be read. Unlike the rollup this does not
        /// wait for the daily roll-up, so a recent bugcheck is seen as soon as it is reported.
        /// </summary>
        private DateTime? RecentlyReportedBugcheck(DeviceInfoLite device, DateTime ingestedSince, DateTime now)
        {
            try
            {
                var connectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(device.Id);
                // A device with no IoT connection string, or one whose hub client is null, simply
                // has no recent events rather than an error.
                if (string.IsNullOrEmpty(connectionString) || _azureIoTHub[connectionString].IsNull)
                {
                    return null;
                }

                var events = _azureIoTHub[connectionString]
                    .GetDexEvents(device.IoTName, ingestedSince, now)
                    .Where(x => x != null)
                    .Select(x => new DexCriticalEvent { Category = x.Category, OccurredAt = x.OccurredAt });

                return DiagnosticProfileAdvisor.LastBugcheck(events, now);
            }
            catch (Exception ex)
            {
                TalleRex.Base.Log.Log.WriteWarning($"Could not read recent DEX events of device {device.Id} for a profile recommendation: {ex.Message}");
                return null;
            }
        }

        public void SendLogs(string email, int deviceId, DiagnosticCollectionProfile profile = DiagnosticCollectionProfile.AgentLogs, bool generateDiagnosis = false, string complaint = null, int? ticketId = null)
        {
            // The permission check comes before the task starts, so a refused Full request leaves
            // no task behind.
            if (profile == DiagnosticCollectionProfile.Full && !_securityContext.HasPeerPerm(PeerPerm.WindowsAgent_SendLogs_Full))
            {
                throw new BasePanelException("The Full collection profile requires the 'Send Logs (Full profile)' permission, which collects kernel minidumps.");
            }

            using (_taskManager.StartTask("WINDOWS_AGENT", "SEND_LOGS", taskSource: deviceId))
            {
                try
                {
                    _taskManager.WriteParameter("Profile", profile);
                    // A diagnosis needs a bundle, and AgentLogs makes none, so the flag is turned
                    // off instead of failing the request.
                    if (generateDiagnosis && profile == DiagnosticCollectionProfile.AgentLogs)
                    {
                        // No bundle is collected with this profile, so there is nothing to fetch or analyse.
                        generateDiagnosis = false;
                        _taskManager.WriteWarning("A diagnosis was asked for with the AgentLogs profile, which collects no bundle and so produces nothing to analyse. The logs will be sent without one.");
                    }
                    _taskManager.WriteParameter("GenerateDiagnosis", generateDiagnosis);
                    if (!string.IsNullOrWhiteSpace(complaint))
                    {
                        _taskManager.WriteParameter("Complaint", complaint);
                    }

                    // A bundle tracks the whole collection, diagnosis included, so one is made for
                    // every profile that collects data, not only when a diagnosis is asked for.
                    // The mail request is the fallback for AgentLogs, which collects no bundle.
                    Guid? bundleGuid = null;
                    if (profile != DiagnosticCollectionProfile.AgentLogs)
                    {
                        _securityContext.CheckDeviceAccess(deviceId);

                        var device = GetDeviceLite(deviceId);
                        // The ticket is folded into the complaint before the join or create step,
                        // so both receive the same text.
                        complaint = ComplaintWithTicketAsync(complaint, ticketId, device.ItemId).GetAwaiter().GetResult();

                        // At most one collection per device at a time. A request for the same
                        // profile joins the running one instead of starting another; a request
                        // for a different profile is refused.
                        var inFlight = _deviceDiagnosticBundleService.Value.FindInFlightAsync(deviceId).GetAwaiter().GetResult();
                        if (inFlight != null)
                        {
                            if (inFlight.Profile != profile)
                            {
                                throw new BasePanelException(
                                    $"A {inFlight.Profile} diagnostic collection is already running on this " +
                                    $"device (requested {inFlight.RequestedAtUtc:yyyy-MM-dd HH:mm} UTC). Wait for " +
                                    $"it to finish before requesting a {profile} one.");
                            }

                            // A false result means the in-flight collection finished before the
                            // join, so control falls through to creating a new one.
                            if (_deviceDiagnosticBundleService.Value.JoinRequestAsync(
                                    inFlight.BundleGuid, generateDiagnosis, complaint, ticketId).GetAwaiter().GetResult())
                            {
                                _taskManager.WriteParameter("JoinedBundleId", inFlight.BundleId);
                                _taskManager.Write($"A {profile} collection is already running on this device (bundle {inFlight.BundleId}); this request joined it instead of starting another.");
                                return;
                            }

                            // The collection finished between the lookup and the join, so a fresh
                            // request is recorded below.
                        }

                        // An empty email falls back to the requesting user's own address, which
                        // may itself be null.
                        var recipient = string.IsNullOrWhiteSpace(email) ? _userController.Value.GetUser(_securityContext.User.UserId)?.Email : email;
                        bundleGuid = _deviceDiagnosticBundleService.Value.CreateRequestedAsync(
                            deviceId,
                            device.ItemId,
                            profile,
                            _securityContext.User.UserId,
                            requestedByEmail: recipient,
                            generateDiagnosis: generateDiagnosis,
                            complaint: complaint,
                            ticketId: ticketId).GetAwaiter().GetResult();
                        if (bundleGuid.HasValue)
                        {
                            _taskManager.WriteParameter("BundleGuid", bundleGuid.Value);
                        }
                    }

                    // Email starts empty. For a bundled collection the bundle carries the
                    // recipient; for AgentLogs it is replaced below with the mail request guid.
                    var command = new SendLogsCoommand { UserId = _securityContext.User.UserId, Email = string.Empty, Profile = profile, BundleGuid = bundleGuid ?? Guid.Empty };

                    if (bundleGuid.HasValue)
                    {
                        // The bundle tracks this collection, so the command goes out through the
                        // bundle dispatch.
                        DispatchDiagnosticCollection(deviceId, command);
                    }
                    else
                    {
                        // AgentLogs: no bundle, so a mail request carries the recipient.
                        _securityContext.CheckDeviceAccess(deviceId);

                        var recipient = string.IsNullOrWhiteSpace(email) ? _userController.Value.GetUser(_securityContext.User.UserId)?.Email : email;
                        command.MailRequestGuid = new DeviceLogMailRequestStore(_dbContextFactory)
                            .Open(deviceId, _securityContext.User.UserId, recipient, DateTime.UtcNow);
                        // The agent receives the mail request guid in the Email field instead of
                        // an address.
                        command.Email = command.MailRequestGuid.ToString();
                        _taskManager.WriteParameter("MailRequestGuid", command.MailRequestGuid);
                        AddDeviceCommand(deviceId, command);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Puts a diagnostic collection on the device's command queue with an expiry and,
        /// for a bundled one, records the dispatch on its bundle.
        /// </summary>
        public void DispatchDiagnosticCollection(int deviceId, SendLogsCoommand command)
        {
            // The command expires once the attempt's lifetime has passed; the bundle records
            // the same expiry.
            var expiryUtc = DateTime.UtcNow + DiagnosticDelivery.AttemptLifetime;

            // Only bundled commands record a dispatch; an empty BundleGuid means no bundle exists.
            if (command.BundleGuid != Guid.Empty)
            {
                _deviceDiagnosticBundleService.Value.RecordDispatchAsync(command.BundleGuid, expiryUtc).GetAwaiter().GetResult();
            }

            // The queued command and the bundle share one expiry value, so both lapse at the same
            // moment.
            AddDeviceCommand(deviceId, command, expiryUtcTime: expiryUtc);
        }

        /// <summary>
        /// Puts back on the device's queue every diagnostic collection that is due for
        /// another attempt.
        /// </summary>
        public async Task DispatchUndeliveredDiagnosticCollections(int deviceId)
        {
            var due = await _deviceDiagnosticBundleService.Value.GetDueForAttemptAsync(deviceId, DateTime.UtcNow);
            foreach (var item in due)
            {
                DispatchDiagnosticCollection(deviceId, new SendLogsCoommand
                {
                    UserId = item.RequestedByUserId ?? 0,
                    Email = string.Empty,
                    Profile = item.Profile,
                    BundleGuid = item.BundleGuid,
                });

                _taskManager.Write(string.Format(
                    CultureInfo.InvariantCulture,
                    "Diagnostic collection {0} sent again to device {1}: it came back online before the request reached it.",
                    item.BundleGuid, deviceId));
            }
        }

        public void SetFriendlyName(int deviceId, string friendlyName)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "RENAME_DEVICE", taskSource: deviceId))
            {
                try
                {
                    // Whitespace-only or empty names are stored as null, so clearing the friendly
                    // name and sending blanks have the same effect.
                    friendlyName = friendlyName?.Trim();
                    if (string.IsNullOrEmpty(friendlyName))
                    {
                        friendlyName = null;
                    }

                    var device = GetDeviceLite(deviceId);
                    // The write happens only on a change. After normalising, null compared to null
                    // counts as no change.
                    if (device.FriendlyName != friendlyName)
                    {
                        _windowsAgentDataProvider.UpdateDeviceFriendlyName(deviceId, friendlyName);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public void UpdateDeviceName(int deviceId, string name)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "UPDATE_DEVICE_NAME", taskSource: deviceId))
            {
                try
                {
                    _windowsAgentDataProvider.UpdateDeviceName(deviceId, name);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public int AddDeviceLog(int deviceId, WriteLogCommandLogType logType, string source, string message)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "ADD_DEVICE_LOG", taskSource: deviceId))
            {
                try
                {
                    var comand = new WriteLogCommand()
                    {
                        Type = logType,
                        Source = source,
                        Message = message
                    };
                    AddDeviceCommand(deviceId, comand);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public int UpdateAgent(int deviceId)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "UPDATE_AGENT", taskSource: deviceId))
            {
                try
                {
                    var comand = new UpdateAgentCommand();
                    AddDeviceCommand(deviceId, comand);
                    return 0;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
