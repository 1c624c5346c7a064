/*
 * Answers agent and console requests about devices, mostly by handing each call to a controller or
 * accessor obtained from WindowsAgentControllerResolver or created on the spot, and does some work
 * itself. The work done here includes building Veeam O365 backup-report rows with localized text,
 * syncing a device's installed-application list, narrowing device queries by heartbeat status,
 * recounting affected devices on Exchange email rows, choosing a password policy and listing
 * Windows devices that have no Azure identity yet. Helpers such as SaveApplicationsInternal and
 * UpdateExchangeAccountsDeviceCountAffected use the EnterpriseServerContext the caller passes in.
 * Other methods open their own context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Reads the organization chosen in the security context as an integer, or returns -1 when
        /// none is set or the text is not a whole number.
        /// </summary>
        int GetSelectedOrg(SecurityContext sctx)
        {
            int orgId;
            // TryParse rejects values such as "abc" or "", so both give -1, while "42" gives 42.
            if (!string.IsNullOrEmpty(sctx.SelectedOrganizationId) && int.TryParse(sctx.SelectedOrganizationId, out orgId))
            {
                return orgId;
            }
            return -1;
        }
        /// <summary>
        /// Passes the device type through unchanged, so a null type is handled entirely by the
        /// access policy controller.
        /// </summary>
        public AccessPolicy GetAccessPolicy(int userId, DeviceType? deviceType = null)
        {
            return WindowsAgentControllerResolver
                .AccessPolicyController()
                .GetAccessPolicy(userId, deviceType);
        }

        public void CheckAccessPolicyForOrganization(int userId, DeviceType? deviceType = null)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .CheckAccessPolicyForOrganization(userId, deviceType);
        }

        /// <summary>
        /// Runs the same organization check as CheckAccessPolicyForOrganization but with false as
        /// the extra flag.
        /// </summary>
        public void CheckEditAccessPolicyForOrganization(int userId, DeviceType? deviceType = null)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .CheckAccessPolicyForOrganization(userId, deviceType, false);
        }

        public void CheckEditAccessPolicyForDevice(int deviceId)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .CheckEditAccessPolicyForDevice(deviceId);
        }
        public void CheckResolveAlertsAccessPolicyForDevice(int deviceId)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .CheckResolveAlertsAccessPolicyForDevice(deviceId);
        }

        /// <summary>
        /// Runs the organization check with the flags false and true, the only caller here that
        /// sets the fourth argument.
        /// </summary>
        public void CheckRemoveAccessPolicyForOrganization(int userId, DeviceType? deviceType = null)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .CheckAccessPolicyForOrganization(userId, deviceType, false, true);
        }

        /// <summary>
        /// Stores the policy through the controller's SetAccessPolicyUi path rather than a plain
        /// setter.
        /// </summary>
        public void SetAccessPolicy(int userId, AccessPolicy accessPolicy)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .SetAccessPolicyUi(userId, accessPolicy);
        }


        /// <summary>
        /// Returns whatever integer the device info controller produces for the registration.
        /// </summary>
        public int RegisterDevice(RegisterDeviceParameters parameters)
        {
            return WindowsAgentControllerResolver
                .DeviceInfoController()
                .RegisterDevice(parameters);
        }


        /// <summary>
        /// Looks up the device's policies either for another user, identified by guid, or without a
        /// user guid, depending on whether currentUserGuid is supplied.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.WindowsAgent.AccessPolicyController.DeviceAccessPolicies GetDeviceAccessPolicies(Guid deviceGuid, Guid? currentUserGuid, int currentUserId)
        {
            if (currentUserGuid.HasValue)
            {
                // Reading another user's policies is limited to admins, so a non-admin caller gets
                // an exception before any lookup runs.
                if (!WindowsAgentControllerResolver
                .AccessPolicyController().HasAdminAccess(currentUserId))
                {
                    throw new Exception("Error - can't get device access policies for user guid while current user is not admin.");
                }
                // Both branches pass true as the last argument, so the two lookups differ only in
                // whether a user guid is given.
                return WindowsAgentControllerResolver
                    .AccessPolicyController()
                    .GetDeviceAccessPolicies(deviceGuid, currentUserGuid.Value, true);
            }
            else
            {
                return WindowsAgentControllerResolver
                    .AccessPolicyController()
                    .GetDeviceAccessPolicies(deviceGuid, true);
            }
        }

        /// <summary>
        /// These three overloads are chosen at compile time by the policy type and all forward to
        /// the overload of the same name on the access policy controller.
        /// </summary>
        public void SetDeviceAccessPolicies(Guid deviceGuid, BackupReportsAccessPolicy backupReportsAccessPolicy)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .SetDeviceAccessPolicies(deviceGuid, backupReportsAccessPolicy);
        }

        public void SetDeviceAccessPolicies(Guid deviceGuid, AlertAccessPolicy alertPolicy)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .SetDeviceAccessPolicies(deviceGuid, alertPolicy);
        }

        public void SetDeviceAccessPolicies(Guid deviceGuid, SecureBootAccessPolicy accessPolicy)
        {
            WindowsAgentControllerResolver
                .AccessPolicyController()
                .SetDeviceAccessPolicies(deviceGuid, accessPolicy);
        }


        #region Veeam O365 Backup Reports

        /// <summary>
        /// Builds one report row from a report and its device, with text taken from the dictionary
        /// dic. Every key must be present or the Dictionary indexer throws. Connect status and the
        /// ScreenConnect flag both come from GetOrganizationDeviceSettionsCached, called once for
        /// each field. Device Info is parsed as JSON, with "{}" used when Info is null. CategoryStr
        /// treats Category as bit flags: each nonzero enum value whose bits are all set is
        /// formatted through its own template, using the two day limits. For example, if flags 1
        /// and 2 exist and Category is 3, the two texts are joined with ", ".
        /// </summary>
        private VeeamO365ReportObjectRow CreateVeeamO365ReportObjectRowFromReportDevice(
            Dictionary<string, string> dic,
            ref ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache,
            (VeeamO365ReportsEntity Report, DeviceEntity Device) x) =>
            new VeeamO365ReportObjectRow()
            {
                Id = x.Report.Id,
                Category = (BackupReportObjectCategory)x.Report.Category,
                Result = (BackupReportObjectResult)x.Report.Result,
                LastSeenDate = x.Report.LastSeenDate,
                LastBackupDate = x.Report.LastBackupDate,
                DeviceId = x.Report.DeviceId,
                DeviceGuid = x.Device.Guid,
                UserId = x.Device.UserId,
                UserName = x.Device.UserName,
                DeviceName = x.Device.Name,
                DeviceConnectStatus = DeviceStatusHelper.GetDeviceConnectStatus(GetOrganizationDeviceSettionsCached(settingsCache, x.Device.ItemID ?? 0, x.Device.SettingId, x.Device.DeviceType), x.Device.LastHeartbeat),
                LastHeartbeat = x.Device.LastHeartbeat,
                ObjectName = x.Report.ObjectName,
                ObjectType = (VeeamO365ObjectType)x.Report.ObjectType,
                VeeamObjectId = x.Report.VeeamObjectId,
                OrgItemId = x.Device.ItemID ?? 0,
                PackageId = x.Device.PackageID ?? 0,
                ScreenConnectId = JsonConvert.DeserializeObject<AgentInfo>(x.Device.Info ?? "{}")?.SystemInfo?.ScreenConnectID,
                ScreenConnectIntegrationEnabled = GetOrganizationDeviceSettionsCached(settingsCache, x.Device.ItemID ?? 0, x.Device.SettingId, x.Device.DeviceType).ScreenConnectIntegrationEnabled,
                MaxLastSeenDaysCount = x.Report.MaxLastSeenDaysCount,
                MinRpoDaysAllowed = x.Report.MinRpoDaysAllowed,
                CategoryStr = string.Join(", ", Enum.GetValues(typeof(BackupReportObjectCategory)).Cast<BackupReportObjectCategory>().Where(o => (int)o != 0).Where(o => ((int)o & x.Report.Category) == (int)o).Select(o => string.Format(dic["BackupReport.CategoryNameFormat." + ((int)o).ToString()], x.Report.MaxLastSeenDaysCount, x.Report.MinRpoDaysAllowed).ToString())),
                ResultStr = dic["BackupReport.Result." + x.Report.Result.ToString()],
                LastSeenDaysCount = x.Report.LastSeenDaysCount,
                LastSeenDaysCountStr = GetDaysCountStr(dic, x.Report.LastSeenDaysCount, x.Report.MaxLastSeenDaysCount),
                LastBackupDaysCount = x.Report.LastBackupDaysCount,
                LastBackupDaysCountStr = GetDaysCountStr(dic, x.Report.LastBackupDaysCount, x.Report.MinRpoDaysAllowed)
            };

        /// <summary>
        /// Turns an optional day count into text and serves both the last-seen and the last-backup
        /// columns, each with its own limit.
        /// </summary>
        private string GetDaysCountStr(Dictionary<string, string> dic, int? daysCount, int maxDaysCount)
        {
            // A count of 0 becomes the Today text, 1 becomes Yesterday, and any other value such
            // as 5 goes through the DaysAgo template. The result is then placed into
            // LastSeenDaysFormat together with maxDaysCount.
            if (daysCount != null)
                return string.Format(dic["BackupReport.LastSeenDaysFormat"],
                daysCount == 0
                ? dic["BackupReport.Today"]
                : (daysCount == 1
                ? dic["BackupReport.Yesterday"]
                : string.Format(dic["BackupReport.DaysAgo"], daysCount.Value)), maxDaysCount);

            // A null count means the object was never seen or backed up, so no day count or limit
            // is shown.
            return dic["BackupReport.NotSeen"];
        }
        #endregion

        /// <summary>
        /// Brings a device's stored application rows in line with the applications the agent just
        /// reported. Rows with no match are removed and newly reported ones are added, all in one
        /// SaveChanges.
        /// </summary>
        private void SaveApplicationsInternal(int deviceId, DeviceInfo_Applications applications, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db)
        {
            // An empty or missing report returns early, so the stored list stays as it is instead
            // of being wiped.
            if (applications == null || applications.Data == null || applications.Data.Length == 0)
                return;

            // Loads the device's current rows once. Both the diff and the settings-key lookups
            // below work on this in-memory list.
            var existingApps = db.Applications
                .Where(a => a.DeviceId == deviceId)
                .ToList();

            // A null name counts as the empty string in the key lookup below.
            var appNames = applications.Data
                .Select(a => a.Name ?? "")
                .ToList();

            // An installed app is dropped when no reported app matches its name, vendor and
            // version, ignoring case, the same test the add step below uses.
            var appsToRemove = existingApps
                .Where(d => !applications.Data.Any(a =>
                    string.Equals(d.Name, a.Name, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(d.Vendor, a.Vendor, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(d.Version, a.Version, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            // Uses the same case-insensitive name, vendor and version test as the removal step. An
            // app whose only change is letter case is therefore neither removed nor re-added.
            var appsToAdd = applications.Data
                .Where(a => !existingApps.Any(d =>
                    d.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase) &&
                    d.Vendor.Equals(a.Vendor, StringComparison.OrdinalIgnoreCase) &&
                    d.Version.Equals(a.Version, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            if (appsToRemove.Any())
            {
                db.Applications.RemoveRange(appsToRemove);
            }

            if (appsToAdd.Any())
            {
                // Each new row takes its WinAgentSettingsKeyId from existing rows. A keyed row
                // with the same name, compared case-sensitively, is used when the triple lookup
                // finds nothing. For example, stored Foo 1.0 with key 7 and a reported Foo 2.0
                // lead to 1.0 being removed and 2.0 being added with key 7. The key is null when
                // no keyed row shares the name and the app appears exactly in RemoveApp.
                var entitiesToAdd = appsToAdd.Select((application) =>
                    new ApplicationsEntity
                    {
                        DeviceId = deviceId,
                        Name = application.Name,
                        Vendor = application.Vendor,
                        Version = application.Version,
                        WillBeRemoved = false,
                        IsRemoved = false,
                        WinAgentSettingsKeyId = !existingApps.Any(d => d.WinAgentSettingsKeyId != null && appNames.Contains(d.Name) && d.Name == application.Name) && applications.RemoveApp != null && applications.RemoveApp.Any(a => a.Name == application.Name
                        && a.Vendor == application.Vendor
                        && a.Version == application.Version)
                            ? (null as int?)
                            : existingApps
                                .Where(d => d.Name.Equals(application.Name, StringComparison.OrdinalIgnoreCase)
                                        && d.Vendor.Equals(application.Vendor, StringComparison.OrdinalIgnoreCase)
                                        && d.Version.Equals(application.Version, StringComparison.OrdinalIgnoreCase))
                                .Select(d => d.WinAgentSettingsKeyId)
                                .FirstOrDefault()
                                ??
                            existingApps
                                .Where(d => d.WinAgentSettingsKeyId != null && d.Name == application.Name)
                                .Select(d => d.WinAgentSettingsKeyId)
                                .FirstOrDefault()
                    });

                db.Applications.AddRange(entitiesToAdd);
            }

            // One save commits removals and additions together, so the key ids copied from removed
            // rows land in the same transaction.
            db.SaveChanges();
        }
        /// <summary>
        /// Narrows a device query by the chosen status filter. Other filter values leave the query
        /// unchanged.
        /// </summary>
        void SetFilteringDateCondition(ref IQueryable<DeviceEntity> query, DeviceFilterStatus filter, DateTime onlineDate)
        {
            // The ByTime filters compare only LastHeartbeat with the cutoff passed in and ignore
            // ping times and check periods.
            if (filter == DeviceFilterStatus.BrokenByTime || filter == DeviceFilterStatus.OnlineByTime)
            {
                DateTime filterDate;
                if (filter == DeviceFilterStatus.OnlineByTime)
                {
                    filterDate = onlineDate;
                    // Keeps devices whose last heartbeat falls between onlineDate and now. A null
                    // heartbeat fails both comparisons and is excluded.
                    query = query.Where(e => e.LastHeartbeat <= DateTime.UtcNow && e.LastHeartbeat >= filterDate);
                }
                else
                {
                    filterDate = onlineDate;
                    // Keeps devices that have not sent a heartbeat since the cutoff. Devices with
                    // no heartbeat at all are not included by this comparison.
                    query = query.Where(e => e.LastHeartbeat <= filterDate);
                }
            }
            else
            {
                // These filters give each device a window of its check period in minutes, found by
                // dividing the seconds by 60, or 5 minutes when the period is null. A 600-second
                // period gives a 10-minute window.
                if (filter == DeviceFilterStatus.Online)
                {
                    // A device is online if either its heartbeat or its ping lies within the
                    // window before now. For example, with a 5-minute window, a heartbeat 3
                    // minutes ago qualifies.
                    query = query.Where(e =>
                    (e.LastHeartbeat != null &&
                    DateTime.UtcNow >= e.LastHeartbeat.Value &&
                        DateTime.UtcNow < e.LastHeartbeat.Value
                            .AddMinutes(e.CheckingPeriodInSeconds / 60 == null ? 5 : (e.CheckingPeriodInSeconds ?? 300) / 60))
                    || (e.LastPingTime != null &&
                        DateTime.UtcNow >= e.LastPingTime &&
                        DateTime.UtcNow < e.LastPingTime.Value
                            .AddMinutes(e.CheckingPeriodInSeconds / 60 == null ? 5 : (e.CheckingPeriodInSeconds ?? 300) / 60))
                    );
                }
                else if (filter == DeviceFilterStatus.Broken)
                {
                    // Broken requires both timestamps to be missing or at least one window old. A
                    // timestamp later than now matches neither Online nor Broken.
                    query = query.Where(e =>
                        (e.LastHeartbeat == null ||
                        DateTime.UtcNow >= e.LastHeartbeat.Value
                                .AddMinutes(e.CheckingPeriodInSeconds / 60 == null ? 5 : (e.CheckingPeriodInSeconds ?? 300) / 60)) &&
                        (e.LastPingTime == null ||
                        DateTime.UtcNow >= e.LastPingTime.Value
                                .AddMinutes(e.CheckingPeriodInSeconds / 60 == null ? 5 : (e.CheckingPeriodInSeconds ?? 300) / 60)));
                }
            }
        }

        #region <Local Users Accounts>

        /// <summary>
        /// Returns without doing anything for a null list. Otherwise it checks that the device
        /// exists before DeviceUsersListResolver reconciles the users.
        /// </summary>
        public void SaveLocalUsersInfo(int deviceId, LocalUsersInfo_Users users)
        {
            if (users == null)
                return;

            var deviceRepo = new TalleRex.EnterpriseServer.Code.WindowsAgent.Repositories.DeviceRepository();
            var device = deviceRepo.GetById(deviceId);

            // Fails fast with DeviceNotFoundException so the resolver never runs for an unknown
            // device id.
            if (device == null)
            {
                throw new DeviceNotFoundException($"Device with ID {deviceId} not found");
            }

            var deviceUsersListResolver = new DeviceUsersListResolver();
            deviceUsersListResolver.Resolve(deviceId, users);
        }

        /// <summary>
        /// Follows the same steps as SaveLocalUsersInfo for groups, but has no null check, so a
        /// null groups value is passed on to the resolver.
        /// </summary>
        public void SaveLocalGroupsInfo(int deviceId, LocalUsersInfo_Groups groups)
        {
            var deviceRepo = new TalleRex.EnterpriseServer.Code.WindowsAgent.Repositories.DeviceRepository();
            var device = deviceRepo.GetById(deviceId);

            if (device == null)
            {
                throw new DeviceNotFoundException($"Device with ID {deviceId} not found");
            }

            var deviceGroupsListResolver = new DeviceGroupsListResolver();
            deviceGroupsListResolver.Resolve(deviceId, groups);
        }

        /// <summary>
        /// Checks that the device exists, then lets DeviceUserMemberOfListResolver store which
        /// groups the users belong to.
        /// </summary>
        public void SaveLocalGroupMemberOfInfo(int deviceId, LocalUsersInfo_MemberOfGroups memberOfGroups)
        {
            var deviceRepo = new TalleRex.EnterpriseServer.Code.WindowsAgent.Repositories.DeviceRepository();
            var device = deviceRepo.GetById(deviceId);

            if (device == null)
            {
                throw new DeviceNotFoundException($"Device with ID {deviceId} not found");
            }

            var deviceUserMemberOfListResolver = new DeviceUserMemberOfListResolver();
            deviceUserMemberOfListResolver.Resolve(deviceId, memberOfGroups);
        }


        /// <summary>
        /// Reads the stored local users through the accessor from the resolver. This does not check
        /// that the device exists.
        /// </summary>
        public IEnumerable<DeviceLocalUser> GetLocalUsers(int deviceId)
        {
            var accessor = WindowsAgentControllerResolver.LocalUserAccountsAccessor();
            return accessor.GetByDeviceId(deviceId);
        }

        public IEnumerable<DeviceLocalGroup> GetLocalGroup(int deviceId)
        {
            var accessor = WindowsAgentControllerResolver.LocalUserAccountsAccessor();
            return accessor.GetLocalGroupByDeviceId(deviceId);
        }

        #endregion

        /// <summary>
        /// Recomputes DevicesCountAffected for the Exchange email rows that match accounts of one
        /// organization item, using a single raw SQL statement.
        /// </summary>
        private void UpdateExchangeAccountsDeviceCountAffected(int itemId, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db)
        {
            // EF Core turns itemId into a parameter for each {0}. EmailMatches finds emails that
            // begin some account's UserPrincipalName, pairing account type 3 with group 1 and type
            // 0 with group 11. AliasMatches takes type 3 names longer than ten characters, drops
            // the last ten, and compares the rest with the main address of an alias relation. For
            // example, a 25-character name leaves 15 characters. Each matched row gets the sum of
            // both counts. Rows outside Matched keep their old value.
            db.Database.ExecuteSqlRaw(@"
                WITH EmailMatches AS (
                    SELECT m.Id AS OrganizationExchangeEmailId
                    FROM dbo.ExchangeEmailsDev m
                    CROSS APPLY (
                        SELECT 1 AS x
                        FROM dbo.ExchangeAccountsDecrypted d
                        WHERE d.ItemID = {0}
                          AND ((d.AccountType = 3 AND [Group] = 1)
                           OR (d.AccountType = 0 AND [Group] = 11))
                          AND (d.UserPrincipalName LIKE m.EmailAddress + '%')
                    ) x
                ),
                AliasMatches AS (
                    SELECT m.OrganizationExchangeEmailId AS OrganizationExchangeEmailId
                    FROM dbo.ExchangeAccountsDecrypted d
                    CROSS APPLY (
                        SELECT LEFT(d.UserPrincipalName, LEN(d.UserPrincipalName) - 10) AS addr
                        WHERE d.AccountType = 3
                          AND LEN(d.UserPrincipalName) > 10
                    ) t
                    JOIN (
                        SELECT 
                            x.OrganizationExchangeAilasesRelationsEmailId AS MainId,
                            p.Id AS OrganizationExchangeEmailId
                        FROM dbo.ExchangeEmailsDev p
                        JOIN dbo.ExchangeAilasesRelationsDev x
                            ON x.OrganizationEmailIdAlias = p.Id
                    ) m
                    ON t.addr = (
                        SELECT TOP (1) e.EmailAddress
                        FROM dbo.ExchangeEmailsDev e
                        WHERE e.Id = m.MainId
                    )
                    WHERE d.ItemID = {0}
                      AND ([Group] = 1)
                ),
                Matched AS (
                    SELECT OrganizationExchangeEmailId FROM EmailMatches
                    UNION
                    SELECT OrganizationExchangeEmailId FROM AliasMatches
                )
                UPDATE p
                SET p.DevicesCountAffected =
                    (
                        SELECT COUNT(*)
                        FROM ExchangeAccountsDecrypted a
                        JOIN ExchangeEmailsDev x
                            ON (a.UserPrincipalName LIKE x.EmailAddress + '%')
                        WHERE (
                                (a.AccountType = 3 AND x.[Group] = 1)
                                OR (a.AccountType = 0 AND x.[Group] = 11)
                              )
                          AND a.ItemID = {0}
                          AND x.Id = p.Id
                    )
                    +
                    (
                        SELECT COUNT(*)
                        FROM ExchangeAccountsDecrypted a
                        CROSS APPLY (
                            SELECT LEFT(a.UserPrincipalName, LEN(a.UserPrincipalName) - 10) AS addr
                            WHERE a.AccountType = 3
                              AND LEN(a.UserPrincipalName) > 10
                        ) t
                        JOIN (
                            SELECT 
                                r.OrganizationExchangeAilasesRelationsEmailId AS MainId,
                                p.Id AS OrganizationExchangeEmailId
                            FROM ExchangeEmailsDev p
                            JOIN ExchangeAilasesRelationsDev r
                                ON r.OrganizationEmailIdAlias = p.Id
                        ) m
                            ON t.addr = (
                                SELECT TOP (1) e.EmailAddress
                                FROM ExchangeEmailsDev e
                                WHERE e.Id = m.MainId
                            )
                        WHERE a.ItemID = {0}
                          AND ([Group] = 1)
                          AND m.OrganizationExchangeEmailId = p.Id
                    )
                FROM dbo.ExchangeEmailsDev p
                WHERE p.Id IN (SELECT OrganizationExchangeEmailId FROM Matched);
                ", itemId);
        }

        /// <summary>
        /// Checks the user id, then asks a fresh DeviceMapController for the map devices of that
        /// user and the selected organization.
        /// </summary>
        public IQueryable<DeviceMapInfo> GetMapDevices(SecurityContext sctx)
        {
            var userId = sctx.UserID;
            // User ids of zero or below are rejected before any query is built.
            if (userId <= 0)
                throw new ArgumentException("GetMapDevices - invalid user id = " + userId);
            // Passes -1 when the context names no numeric organization.
            var organizationItemId = GetSelectedOrg(sctx);
            return new DeviceMapController()
                .GetMapDevices(userId, organizationItemId);
        }

        /// <summary>
        /// A null status is replaced with DeviceSecurityStatus.None before the query is built.
        /// </summary>
        public IQueryable<SecurityInfoDeviceSecureBootViewItem> GetSecureBootStateList(int? orgItemId, int userId,
            WindowsAgent.Security.DeviceSecurityStatus? securityBootStatus = null)
        {
            return new DeviceSecureBootStateController()
                .GetSecureBootStateList(orgItemId, userId, securityBootStatus ?? WindowsAgent.Security.DeviceSecurityStatus.None);
        }

        /// <summary>
        /// Returns the controller from the resolver, so callers work with it directly.
        /// </summary>
        public IOrganizationDevicesController OrganizationDevices()
        {
            return WindowsAgentControllerResolver.OrganizationDevicesController();
        }

        public IDeviceLocationMapController Location()
        {
            return WindowsAgentControllerResolver.DeviceLocationMapController();
        }

        /// <summary>
        /// Finds the settings-key access group whose name equals the first group name stored for
        /// the device's organization.
        /// </summary>
        public int GetGroupIdFroRegistration(int deviceId)
        {
            var dbContext = new EnterpriseServerContext();
            {
                var device = dbContext.Devices.Find(deviceId);
                // Casts the device's nullable ItemID to int, so the device must exist and belong
                // to an organization.
                var groupName = dbContext.OrganizationGroup.Where(g => g.OrgItemId == (int)device.ItemID)
                        .Select(g => g.GroupName)
                        .FirstOrDefault();

                // Without a group name for the organization the result is -1.
                if (!string.IsNullOrEmpty(groupName))
                {
                    // If a name exists but no access group has it, FirstOrDefault gives 0, so
                    // callers can receive -1 or 0 for two different misses.
                    var groupId = dbContext.WinAgentSettingsKeyAccessGroup.Where(g => g.GroupName.Equals(groupName))
                        .Select(g => g.Id)
                        .FirstOrDefault();
                    return groupId;
                }
                else
                    return -1;
            }
        }

        #region <Scheduler>

        /// <summary>
        /// The scheduler controller is created on the first read of Value and reused after that for
        /// this controller instance.
        /// </summary>
        public Lazy<ISchedulerController> _schedulerController = new Lazy<ISchedulerController>(() => new SchedulerController());

        #endregion

        /// <summary>
        /// Chooses which password policy id applies to an organization and always leaves a message
        /// in error. It returns 0 when policy use is not allowed.
        /// </summary>
        public int GetPasswordPolicyId(int orgId, ref string error)
        {
            var dbContext = new EnterpriseServerContext();
            bool usePolicy = false;

            // The first non-expired default policy. Its id is 0 when none exists, and the message
            // set below reports which case was found.
            var defaultPolicyId = dbContext.PasswordPolicySettings
                .Where(p => p.IsExpired != true && p.IsDefault == true)
                .Select(d => d.ID)
                .FirstOrDefault();

            if (defaultPolicyId != 0)
                error = String.Format("Default Password Policy id is {0}.", defaultPolicyId);
            else
                error = String.Format("Default Password Policy id is not found!");

            // A positive id is checked against settings. A negative id is always allowed. An orgId
            // of 0 stays false but matches neither refusal branch below, so it falls through and
            // gets the default policy.
            if (orgId > 0)
            {
                // The policy is allowed if either the all-settings row or the password-compliance
                // row of this organization has UsePasswordPolicy set to true. An organization with
                // neither row is not allowed.
                usePolicy = dbContext.OrganizationSettings
                        .Where(o => o.ItemID == orgId &&
                        (o.SettingsName == TalleRex.EnterpriseServer.Code.WindowsAgent.Constants.OrganizzationAllSetting || o.SettingsName == TalleRex.EnterpriseServer.Code.WindowsAgent.Constants.OrgPasswordComplianceSettings))
                         .Max(o => (int?)(o.UsePasswordPolicy == true ? 1 : 0)) == 1 ? true : false;
            }
            else if (orgId < 0)
            {
                // A negative id stands for the management console itself, which is allowed without
                // checking settings.
                usePolicy = true;
            }

            // On refusal the default-policy message in error is replaced and 0 is returned instead
            // of a policy id.
            if (usePolicy == false && orgId > 0)
            {
                error = String.Format(
                    "Organization password policy using is prohibited to Organization with id = {0}! " +
                    "If you want to set organization password policy set UsePasswordPolicy for report subject organization with id = {0} as well " +
                    "as for all parents of this organization if they already exist.", orgId);
                return 0;
            }
            else if (usePolicy == false && orgId < 0)
            {
                error = String.Format(
                    "Organization password policy using is prohibited to current management console! " +
                    "If you want to set organization password policy set UsePasswordPolicy for current management console server root organization with id = {0} as well " +
                    "as for all parents of this organization to navigate to your organization policy if they already exist.", orgId);
                return 0;
            }
            // Starts from the default so that a negative or zero orgId returns it without another
            // query.
            int passwordPolicyId = defaultPolicyId;

            // Looks for the organization's own non-expired policy that has UsePasswordPolicy set.
            if (orgId > 0)
            {
                passwordPolicyId = dbContext.PasswordPolicySettings
                .Where(p => p.IsExpired != true &&
                p.OrgItemId == orgId
                && p.UsePasswordPolicy == true
                ).Select(d => d.ID)
                .FirstOrDefault();
            }
            // When the organization has no such policy, the result falls back to the default. If
            // no default exists either, the result is 0.
            if (passwordPolicyId == 0)
            {
                passwordPolicyId = defaultPolicyId;
            }

            return passwordPolicyId;
        }

        #region <Windows Devices For Group Sync>

        /// <summary>
        /// Lists an organization's Windows devices whose GuID has not yet been recorded as an
        /// AadDeviceId, with LastGroupSync left unset.
        /// </summary>
        public IEnumerable<WindowsDeviceDto> GetWindowsDevices(int organizationItemId = 0)
        {
            // The default of 0 is rejected, so callers must pass a real positive organization id.
            if (organizationItemId <= 0)
                throw new ArgumentException("Organization item id must be greater than 0", nameof(organizationItemId));

            using (var dbContext = new TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext())
            {
                // Selects Windows devices by plain substring tests on the HardwareDetails text,
                // limited to the given organization.
                var devices = dbContext.Devices.AsNoTracking()
                    .Where(d =>
                        d.HardwareDetails.Contains("platform") &&
                        d.HardwareDetails.Contains("Microsoft Windows 1") &&
                        d.ItemID == organizationItemId
                    )
                    .ToList();

                // Loads every recorded AadDeviceId, across all organizations, into a hash set so
                // each device check is a fast, case-sensitive lookup.
                var allExistingAadIds = dbContext.DeviceAzureIdentity.AsNoTracking()
                    .Select(a => a.AadDeviceId)
                    .ToHashSet();

                // Devices with a blank GuID are skipped, as are those whose GuID already appears
                // as an AadDeviceId.
                var devicesMissingAadIds = devices
                    .Where(d => !string.IsNullOrWhiteSpace(d.GuID) && !allExistingAadIds.Contains(d.GuID))
                    .ToList();

                // The list is built in full before the using block disposes the context, and GuID
                // is used only for filtering while the Guid property goes into the result.
                return devicesMissingAadIds.Select(e => new WindowsDeviceDto
                {
                    DeviceId = e.DeviceId,
                    Guid = e.Guid,
                    Name = e.Name,
                    DnsName = e.DnsName,
                    OrganizationItemId = e.ItemID ?? 0,
                    AddedDate = e.AddedDate,
                    LastGroupSync = null
                }).ToList();
            }
        }
        #endregion
    }
}
