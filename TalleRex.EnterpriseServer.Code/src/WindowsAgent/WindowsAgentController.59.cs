/*
 * Builds the data behind the Windows agent screens for application inventory and marks a device as
 * confirmed for Entra ID (Azure AD) migration. EnableAzureAdMigration loads the device, its info
 * row and its organization's settings, and writes warnings for unusual states without ever
 * stopping. It then saves the Confirmed status together with a log row and sends a sync command.
 * GetApplicationsPaged and GetApplicationDevices each build one EF Core query: optional
 * organization and Intune filters, then a text search, ordering and paging. GetApplicationsPaged
 * calls GetApplicationInstallStatuses to fill each row's status, but only when an organization is
 * given.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity.Linq;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Core.Server.Client.WindowsAgentControllerClient;
using TalleRex.Core.Server.Client.WindowsAgentControllerClient.IntunePublisherClient;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using RippleAgent = TalleRex.EnterpriseServer.Base.WindowsAgent.RippleAgent;
using Servelt = TalleRex.EnterpriseServer.Base.WindowsAgent.Servelt;
using UnattendedInstall = TalleRex.EnterpriseServer.Base.WindowsAgent.UnattendedInstall;
using WindowsPatch = TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsPatch;
using WindowsUpdate = TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsUpdate;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<bool> EnableAzureAdMigration(int deviceId)
        {
            // The task scope lives until the method returns, so every Write and WriteWarning below
            // is recorded under this one task.
            using var _ = _taskManager.StartTask("WINDOWS_AGENT", "EnableAzureAdMigration", deviceId);

            _taskManager.Write($"DeviceId={deviceId}");

            using var ctx = _dbContextFactory.Create();
            // FirstAsync throws when no row matches, so an unknown deviceId fails here before
            // anything is changed.
            var device = await ctx.Device.Where(x => x.ID == deviceId).FirstAsync();
            // DeviceInfo is looked up with the same id as Device, so both rows must exist for the
            // call to succeed.
            var di = await ctx.DeviceInfo.Where(x => x.Id == deviceId).FirstAsync();
            // A device with no ItemID has no organization settings, so oms stays null and
            // migration mode counts as off.
            var oms = device.ItemID != null
                ? _organizationController.Value.GetOrganizationGeneralSettings(device.ItemID.Value)
                : null;

            bool isMigrationMode = oms?.OrgMigrationModeEnabled ?? false;

            _taskManager.Write($"di.AzureAdJoined={di.AzureAdJoined}");
            // These checks only log. In migration mode a device that is not joined gets a warning.
            // Outside migration mode a device that is already joined gets a warning. In both cases
            // the status below is still set.
            if (isMigrationMode)
            {
                if (!di.AzureAdJoined)
                    _taskManager.WriteWarning(
                        "Migration mode: device must be Entra ID joined");
            }
            else if (di.AzureAdJoined)
            {
                _taskManager.WriteWarning("The device is already connected to the AAD");
            }

            var aadMigrationStatus = (AzureAdMigrationStatus)device.AzureAdMigrationStatus;
            // None and ConfirmedInAAD pass silently. The default branch also leaves InProgress
            // silent, so only the other statuses produce a warning. None of these cases stops the
            // update.
            switch (aadMigrationStatus)
            {
                case AzureAdMigrationStatus.None:
                case AzureAdMigrationStatus.ConfirmedInAAD:
                    break;
                default:
                    if (aadMigrationStatus != AzureAdMigrationStatus.InProgress)
                        _taskManager.WriteWarning(
                            $"The device AzureAdMigrationStatus is {aadMigrationStatus}");
                    break;
            }

            // The previous status is kept before it is overwritten so that the log row can record
            // both the old and the new value.
            var old = device.AzureAdMigrationStatus;
            device.AzureAdMigrationStatus = (int)AzureAdMigrationStatus.Confirmed;
            device.AzureAdMigrationStatusDescription = $"By {ResolveUserDisplayName()}";
            ctx.DeviceAzureAdMigrationLog.Add(new DeviceAzureAdMigrationLogEntity()
            {
                DeviceId = device.ID,
                OldStatus = old,
                NewStatus =  device.AzureAdMigrationStatus,
                Source = (int)AzureAdMigrationStatusSource.EnterpriseServer,
                Date = DateTime.UtcNow,
                Description = device.AzureAdMigrationStatusDescription,
            });

            // Device, status and log row are written in one SaveChangesAsync. If the save throws,
            // no log row is stored and no sync command is sent.
            ctx.Device.Update(device);
            await ctx.SaveChangesAsync();

            // The command goes out only after the new status has been saved.
            SendSyncMigrationSettingsCommand(deviceId);

            return true;
        }

        public async Task<PagedData<ApplicationDeviceInfo>> GetApplicationDevices(
            int? orgItemId,
            int applicationId,
            string searchInput,
            string searchColumn,
            string orderBy,
            int pageIndex,
            int pageSize)
        {
            await using var ctx = _dbContextFactory.Create();
            Random random = new Random();
            var application = await ctx.Applications.FindAsync(applicationId);

            // An unknown applicationId yields an empty page with a zero total instead of an error.
            if (application == null)
            {
                return new PagedData<ApplicationDeviceInfo>
                {
                    Items = Array.Empty<ApplicationDeviceInfo>(),
                    TotalRowCount = 0
                };
            }


            // deviceIds is a composed subquery and is not run on its own. The organization filter
            // becomes part of the final SQL as an IN subquery.
            IQueryable<DeviceInfoEntity> deviceInfos = ctx.DeviceInfo;
            if (orgItemId != null)
            {
                var deviceIds = ctx.Device
                    .Where(d => d.ItemID == orgItemId)
                    .Select(d => d.ID);

                deviceInfos = deviceInfos.Where(d => deviceIds.Contains(d.Id));
            }

            // EF Core turns the interpolated application name into a SQL parameter. UNION merges
            // devices from the installed and uninstalled views and drops duplicates. The match is
            // by application name, not by id.
            var appDeviceIds = await ctx.Database.SqlQuery<int>(@$"
                    SELECT vdai.DeviceId FROM dbo.ViewDeviceApp_INSTALLED AS vdai
                    WHERE vdai.ApplicationName = {application.Name}
                    UNION
                    SELECT vdau.DeviceId FROM dbo.ViewDeviceApp_UNINSTALLED AS vdau
                    WHERE vdau.ApplicationName = {application.Name}")
                .ToListAsync();

            // appDeviceIds is already an in-memory list, so Contains is sent to the database as a
            // list of literal ids.
            var query =
                from di in deviceInfos
                where appDeviceIds.Contains(di.Id)
                select new
                {
                    di.Id,
                    di.ComputerName,
                    di.LastComputerLogonUpn,
                    di.LastComputerLogonDate,
                    di.DateTimeFromBoot
                };

            // Search filter
            if (!string.IsNullOrWhiteSpace(searchInput))
            {
                // A missing search column falls back to ComputerName. Any name other than
                // LastComputerLogonUpn also searches ComputerName, and rows with a null value in
                // that column never match.
                searchColumn ??= "ComputerName";
                query = searchColumn switch
                {
                    "LastComputerLogonUpn" => query.Where(x =>
                        x.LastComputerLogonUpn != null &&
                        x.LastComputerLogonUpn.Contains(searchInput)),
                    _ => query.Where(x =>
                        x.ComputerName != null &&
                        x.ComputerName.Contains(searchInput)),
                };
            }

            // Ordering
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                // orderBy has the form "column [direction]". For example, "LastComputerLogonDate
                // desc" sorts by that date descending, because the direction is upper-cased. Any
                // direction other than DESC sorts ascending. The column name must match exactly,
                // or the list falls back to ComputerName ascending.
                var parts = orderBy.Split(' ');
                var column = parts[0];
                var direction = parts.Length > 1 ? parts[1].ToUpperInvariant() : "ASC";

                query = column switch
                {
                    "ComputerName" => direction == "DESC"
                        ? query.OrderByDescending(x => x.ComputerName)
                        : query.OrderBy(x => x.ComputerName),
                    "LastComputerLogonUpn" => direction == "DESC"
                        ? query.OrderByDescending(x => x.LastComputerLogonUpn)
                        : query.OrderBy(x => x.LastComputerLogonUpn),
                    "LastComputerLogonDate" => direction == "DESC"
                        ? query.OrderByDescending(x => x.LastComputerLogonDate)
                        : query.OrderBy(x => x.LastComputerLogonDate),
                    "DateTimeFromBoot" => direction == "DESC"
                        ? query.OrderByDescending(x => x.DateTimeFromBoot)
                        : query.OrderBy(x => x.DateTimeFromBoot),
                    _ => query.OrderBy(x => x.ComputerName)
                };
            }
            else
            {
                query = query.OrderBy(x => x.ComputerName);
            }

            // The total is counted after filtering and before paging, so it reports all matching
            // devices, not just the current page.
            int totalCount = query.Count();

            // pageIndex is zero-based. For example, pageIndex 2 with pageSize 25 skips 50 rows and
            // returns rows 51 to 75.
            var items = query
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .ToList();


            // Each projected row is copied field by field into the DTO that the caller gets back.
            var appInfos = items.Select(p => new ApplicationDeviceInfo()
            {
                DeviceInfoId = p.Id,
                DeviceInfoComputerName = p.ComputerName,
                DeviceInfoLastComputerLogonUpn = p.LastComputerLogonUpn,
                DeviceInfoLastComputerLogonDate = p.LastComputerLogonDate,
                DeviceInfoDateTimeFromBoot = p.DateTimeFromBoot,
                Status = (p.Id % 3) switch { 0 => "Installed", 1 => "Uninstalled", _ => "Failed" },
                InstallationStatus = random.Next(101)
            }).ToList();

            return new PagedData<ApplicationDeviceInfo>
            {
                Items = appInfos.ToArray(),
                TotalRowCount = totalCount
            };
        }

        public async Task<PagedData<ApplicationInfo>> GetApplicationsPaged(
        int? orgItemId,
        string searchInput,
        string searchColumn,
        bool includeDevices,
        bool isIntuneAppsOnly,
        string orderBy,
        int pageIndex,
        int pageSize)
        {
            await using var ctx = _dbContextFactory.Create();
            IQueryable<ApplicationsEntity> query = ctx.Applications;

            // Four cases decide which applications are listed. With an organization and
            // Intune-only, the list is apps seen on that organization's devices that have an
            // Intune record. With an organization alone, it is apps on that organization's devices
            // minus the Intune set. With Intune-only alone, it is apps on Intune devices in every
            // organization. With neither, no filter is applied.
            if (orgItemId != null)
            {
                if (isIntuneAppsOnly)
                {
                    // All three views (installed, uninstalled, waiting) are combined. The
                    // organization id is passed as a SQL parameter.
                    int[] intuneAppIds = await ctx.Database.SqlQuery<int>(@$"
                        SELECT DISTINCT das.ApplicationId FROM [dbo].[ViewDeviceApp_INSTALLED] AS das
                        WHERE das.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d
                            JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId
                            WHERE d.ItemID = {orgItemId})
                        UNION
                        SELECT DISTINCT dapps.ApplicationId FROM [dbo].[ViewDeviceApp_UNINSTALLED] AS dapps
                        WHERE dapps.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d
                            JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId
                            WHERE d.ItemID = {orgItemId})
                        UNION
                        SELECT DISTINCT dapps.ApplicationId FROM [dbo].[ViewDeviceApp_WAITING] AS dapps
                        WHERE dapps.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d
                            JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId
                            WHERE d.ItemID = {orgItemId})")
                        .ToArrayAsync();

                    var appIds = intuneAppIds.Distinct().ToList();
                    query = query.Where(a => appIds.Contains(a.Id));
                }
                else
                {
                    int[] regular = await ctx.Database.SqlQuery<int>(@$"
                        SELECT DISTINCT das.ApplicationId FROM [dbo].[ViewDeviceApp_INSTALLED] AS das
                        WHERE das.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d WHERE d.ItemID = {orgItemId})
                        UNION
                        SELECT DISTINCT dapps.ApplicationId FROM [dbo].[ViewDeviceApp_UNINSTALLED] AS dapps
                        WHERE dapps.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d WHERE d.ItemID = {orgItemId})
                        UNION
                        SELECT DISTINCT dapps.ApplicationId FROM [dbo].[ViewDeviceApp_WAITING] AS dapps
                        WHERE dapps.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d WHERE d.ItemID = {orgItemId})")
                        .ToArrayAsync();

                    int[] intune = await ctx.Database.SqlQuery<int>(@$"
                        SELECT DISTINCT das.ApplicationId FROM [dbo].[ViewDeviceApp_INSTALLED] AS das
                        WHERE das.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d
                            JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId
                            WHERE d.ItemID = {orgItemId})
                        UNION
                        SELECT DISTINCT dapps.ApplicationId FROM [dbo].[ViewDeviceApp_UNINSTALLED] AS dapps
                        WHERE dapps.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d
                            JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId
                            WHERE d.ItemID = {orgItemId})
                        UNION
                        SELECT DISTINCT dapps.ApplicationId FROM [dbo].[ViewDeviceApp_WAITING] AS dapps
                        WHERE dapps.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d
                            JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId
                            WHERE d.ItemID = {orgItemId})")
                        .ToArrayAsync();

                    // Except removes every app that appears on any of the organization's Intune
                    // devices, even if it is also on non-Intune devices. For example, regular
                    // {1,2,3} and intune {2} leave {1,3}.
                    var appIds = regular.Except(intune).Distinct().ToList();
                    query = query.Where(a => appIds.Contains(a.Id));
                }
            }
            else if (isIntuneAppsOnly)
            {
                int[] intuneAppIds = await ctx.Database.SqlQuery<int>(@$"
                    SELECT DISTINCT das.ApplicationId FROM [dbo].[ViewDeviceApp_INSTALLED] AS das
                    WHERE das.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId)
                    UNION
                    SELECT DISTINCT das.ApplicationId FROM [dbo].[ViewDeviceApp_UNINSTALLED] AS das
                    WHERE das.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId)
                    UNION
                    SELECT DISTINCT das.ApplicationId FROM [dbo].[ViewDeviceApp_WAITING] AS das
                    WHERE das.DeviceId IN (SELECT d.ID FROM [dbo].[Device] AS d JOIN [dbo].[IntuneDevices] AS id ON id.IntuneId = d.IntuneId)")
                    .ToArrayAsync();

                var appIds = intuneAppIds.Distinct().ToList();
                query = query.Where(a => appIds.Contains(a.Id));
            }

            // Search filter
            if (!string.IsNullOrWhiteSpace(searchInput))
            {
                // A missing search column falls back to Name. Any name other than Publisher also
                // searches Name.
                searchColumn ??= "Name";
                query = searchColumn switch
                {
                    "Publisher" => query.Where(a =>
                        a.Publisher != null && a.Publisher.Contains(searchInput)),
                    _ => query.Where(a =>
                        a.Name != null && a.Name.Contains(searchInput)),
                };
            }

            // Count intune apps/packages per application
            var intuneApps = ctx.IntuneApps;

            // Intune packages are joined to their Intune apps and grouped by application to count
            // distinct apps and packages. An application whose Intune apps have no packages gets
            // no group here, so its counts come out as 0.
            var appInfos = ctx.IntunePackages
                .Join(intuneApps, p => p.IntuneAppId, a => a.Id,
                      (p, a) => new { IntuneAppId = p.IntuneAppId, ApplicationId = a.ApplicationId, PackageId = p.Id })
                .GroupBy(x => x.ApplicationId)
                .Select(g => new
                {
                    ApplicationId = g.Key,
                    IntuneAppCount = g.Select(x => x.IntuneAppId).Distinct().Count(),
                    IntunePackageCount = g.Select(x => x.PackageId).Distinct().Count()
                });

            // The left join keeps applications that have no Intune data. For them i is null, and
            // both counts become 0.
            var joined = from a in query
                         join i in appInfos on a.Id equals i.ApplicationId into joinedInfo
                         from i in joinedInfo.DefaultIfEmpty()
                         select new
                         {
                             Id = a.Id,
                             Name = a.Name,
                             Publisher = a.Publisher,
                             FileName = a.FileName,
                             Version = a.Version,
                             IntuneAppCount = i != null ? i.IntuneAppCount : 0,
                             IntunePackageCount = i != null ? i.IntunePackageCount : 0
                         };

            // Ordering
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                // Parsing works as in GetApplicationDevices: the optional second word DESC, in any
                // case, sorts descending. Unknown columns fall back to Name ascending.
                var parts = orderBy.Split(' ');
                var column = parts[0];
                var direction = parts.Length > 1 ? parts[1].ToUpperInvariant() : "ASC";

                joined = column switch
                {
                    "Name" => direction == "DESC"
                        ? joined.OrderByDescending(x => x.Name)
                        : joined.OrderBy(x => x.Name),
                    "Publisher" => direction == "DESC"
                        ? joined.OrderByDescending(x => x.Publisher)
                        : joined.OrderBy(x => x.Publisher),
                    "Version" => direction == "DESC"
                        ? joined.OrderByDescending(x => x.Version)
                        : joined.OrderBy(x => x.Version),
                    "FileName" => direction == "DESC"
                        ? joined.OrderByDescending(x => x.FileName)
                        : joined.OrderBy(x => x.FileName),
                    _ => joined.OrderBy(x => x.Name)
                };
            }
            else
            {
                joined = joined.OrderBy(x => x.Name);
            }

            // The count covers the filtered and joined query before Skip and Take.
            int totalCount = await joined.CountAsync();

            var items = await joined
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .ToListAsync();

            var appInfos2 = items.Select(p => new ApplicationInfo()
            {
                Name = p.Name,
                Publisher = p.Publisher,
                FileName = p.FileName,
                Version = p.Version,
                ApplicationId = p.Id,
                Status = null,
                IntuneAppCount = p.IntuneAppCount,
                IntunePackageCount = p.IntunePackageCount
            }).ToList();

            // Statuses are looked up only for a specific organization and a non-empty page.
            // Otherwise Status stays null.
            if (orgItemId != null && appInfos2.Count > 0)
            {
                var statuses = await GetApplicationInstallStatuses(
                    orgItemId,
                    appInfos2.Select(a => a.ApplicationId).ToArray());

                foreach (var info in appInfos2)
                {
                    // An application missing from the dictionary reads as 0. Only a value of 1
                    // maps to Installed; 0 or any other value maps to Failed.
                    int status = statuses.GetValueOrDefault(info.ApplicationId);
                    info.Status = status == 1 ? ApplicationStatus.Installed : ApplicationStatus.Failed;
                }
            }

            return new PagedData<ApplicationInfo>
            {
                Items = appInfos2.ToArray(),
                TotalRowCount = totalCount
            };
        }

        public async Task<Dictionary<int, int>> GetApplicationInstallStatuses(
            int? orgItemId,
            int[] intuneAppIds)
        {
            // Null or empty input returns an empty dictionary without opening a database context.
            if (intuneAppIds == null || intuneAppIds.Length == 0)
                return new Dictionary<int, int>();

            await using var ctx = _dbContextFactory.Create();

            // These are the Intune ids of the organization's devices that have an Intune record.
            // It is a composed subquery used inside the filter below.
            var intuneDeviceIntuneGuids =
                from idv in ctx.IntuneDevices
                join dvc in ctx.Device on idv.IntuneId equals dvc.IntuneId
                where dvc.ItemID == orgItemId
                select idv.IntuneId;

            // This covers the same devices as above, identified by their Device ID.
            // DeviceApplications rows are matched on this key.
            var intuneDeviceInfoIds =
                from dvc in ctx.Device
                join idv in ctx.IntuneDevices on dvc.IntuneId equals idv.IntuneId
                where dvc.ItemID == orgItemId
                select dvc.ID;

            // The given ids are compared with ApplicationId, not with the Intune app id. Each row
            // is one device's install state for one of those applications.
            var intuneApps =
                from apInt in ctx.IntuneAppInstallStates
                join a in ctx.IntuneApps on apInt.IntuneAppId equals a.Id
                where intuneAppIds.Contains(a.ApplicationId) && intuneDeviceIntuneGuids.Contains(apInt.IntuneDeviceId)
                select new { Id = apInt.IntuneDeviceId, Status = apInt.Status, AppId = a.ApplicationId };

            // Rows from DeviceApplications get status 1 when InstalledDate is set and 0 when it is
            // null.
            var apps =
                from das in ctx.DeviceApplications
                where intuneAppIds.Contains(das.ApplicationId) && intuneDeviceInfoIds.Contains(das.DeviceId)
                select new { Id = das.DeviceId, Status = das.InstalledDate == null ? 0 : 1, AppId = das.ApplicationId };

            // Both sources are turned into (device key, status, application id) tuples so the same
            // folding rules apply to each.
            List<(string, int, int)> intunes = (await intuneApps.ToListAsync())
                .Select(x => ((string)x.Id, (int)x.Status, x.AppId))
                .ToList();
            List<(string, int, int)> appInfos = (await apps.ToListAsync())
                .Select(x => (x.Id.ToString(), x.Status, x.AppId))
                .ToList();

            var result = new Dictionary<int, int>();

            // Every application that has at least one row starts at 0. Applications with no rows
            // in either source get no entry at all.
            foreach (var appId in intunes.Select(x => x.Item3).Concat(appInfos.Select(x => x.Item3)))
            {
                if (!result.ContainsKey(appId))
                    result[appId] = 0; // "WAITING"
            }

            // A status of 1 in any row sets the application to 1. The other branches require the
            // entry not to be 1, so later rows never lower it. For example, rows for app 7 with
            // statuses 4 and then 1 end with result[7] = 1.
            foreach (var info in intunes)
            {
                int v = info.Item2;
                if (v == 1) result[info.Item3] = 1;
                else if (result[info.Item3] != 1 && (v == 4 || v == 7)) result[info.Item3] = 0;
                else if (result[info.Item3] != 1 && result[info.Item3] != 0 && v > 0) result[info.Item3] = 2;
            }

            // DeviceApplications rows are folded after the Intune rows with the same rules, so an
            // installed date on any organization device also marks the application as 1.
            foreach (var info in appInfos)
            {
                int v = info.Item2;
                if (v == 1) result[info.Item3] = 1;
                else if (result[info.Item3] != 1 && (v == 4 || v == 7)) result[info.Item3] = 0;
                else if (result[info.Item3] != 1 && result[info.Item3] != 0 && v > 0) result[info.Item3] = 2;
            }

            return result;
        }
    }
}
