/*
 * Builds one page of devices recorded for a customer organization that have no matching agent
 * device registered under that organization. The method checks access, loads the organization's
 * device rows, and drops any whose Azure AD id, serial number or display name already belongs to a
 * non-deleted registered device. It then applies the text, inactivity, MDM and mobile filters in
 * turn, sorts, pages, maps to ManagedDeviceInfo and stamps the organization and owner names. Each
 * step replaces the same managedDevices array, so later steps see only what earlier ones kept.
 * Exceptions inside the main block are logged and turned into an empty result.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;



namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Count in the result is the number of devices left after every filter, while Items holds
        /// only the requested page, so callers can compute page totals from Count.
        /// </summary>
        public async Task<UnmanagedDevicesPaged> GetUnmanagedDevices(UnmanagedDevicesFilterPaged filter)
        {
            // Without an organization id there is nothing to scope the query to, so an empty
            // result comes back before any task is started or access is checked.
            if (filter.OrgItemId == null)
                return new UnmanagedDevicesPaged();

            // The task scope wraps all the work so that the error written in the catch block below
            // is recorded against this task before the scope is disposed.
            using (_taskManager.StartTask(
                    "WINDOWS_AGENT",
                    "GET_UNMANAGED_DEVICES"))
            {
                // The access check sits outside the try block, so anything it throws is not caught
                // below and is not turned into an empty result.
                _securityContext.CheckAccess(filter.OrgItemId.Value);

                ManagedDeviceEntity[] managedDevices;

                try
                {
                    // The context is disposed asynchronously when the try block exits, so every
                    // query that uses it must finish inside this block.
                    await using EnterpriseServerContext dbContext = _dbContextFactory.Create();

                    // Rows are filtered by organization in the database, then DistinctBy runs in
                    // memory and keeps the first row for each DeviceId; three rows where two share
                    // a DeviceId leave two. The exclusion lookups that follow trim and upper-case
                    // serials and names, so a stored serial " ab12 " matches a device serial
                    // "AB12". Serials that fail HardwareSerial.IsUsable are left out of the set,
                    // so such values never cause a device to be excluded. A device with a null
                    // serial or name passes that part of the check.
                    managedDevices =
                        dbContext.ManagedDevice
                            .Where(d => d.OrgItemId == filter.OrgItemId.Value)
                            .ToArray()
                            .DistinctBy(d => d.DeviceId)
                            .ToArray();

                    // Get AzureAD device identifiers of the devices already registered under the same customer organization
                    var azureIds =
                        await dbContext.Device
                            .Where(d => !d.Deleted
                                && d.ItemID == filter.OrgItemId.Value)
                            .Join(
                                dbContext.DeviceInfo
                                    .Where(d => d.AzureAdId != null),
                                device => device.ID,
                                info => info.Id,
                                (device, info) => info.AzureAdId.ToString().ToUpper(CultureInfo.InvariantCulture))
                            .ToArrayAsync();

                    // Get all serial numbers of devices registered under the same customer organization/user account
                    var agentSerials =
                        new HashSet<string>(
                            (await dbContext.Device
                                .Where(d => !d.Deleted
                                    && d.ItemID == filter.OrgItemId.Value)
                            .Join(
                                dbContext.DeviceInfo.Where(d => d.SerialNumber != null),
                                device => device.ID,
                                info => info.Id,
                                (device, info) => info.SerialNumber)
                            .ToArrayAsync())
                            .Where(HardwareSerial.IsUsable)
                            .Select(s => s.Trim().ToUpperInvariant()));

                    // Get all of the names of devices registered under the same customer organization/user account
                    var agentDeviceNames =
                        new HashSet<string>(
                            (await dbContext.Device
                                .Where(d => !d.Deleted
                                    && d.ItemID == filter.OrgItemId.Value
                                    && d.Name != null)
                                .Select(d => d.Name)
                                .ToArrayAsync())
                                .Select(n => n.Trim().ToUpperInvariant()));

                    // Exclude any device whose AzureAD device identifier is already registered under the same account.

                    // Also exclude any device where its name is registered under the same account (cannot have multiple devices with the same name)
                    // as well as any device where its serial number has been registered (cannot have multiple devices with the same serial number)
                    managedDevices = managedDevices.Where(m
                            => !azureIds.Any(i => i.Equals(m.DeviceId.ToString().ToUpper()))
                            && ((m.SerialNumber == null) || !agentSerials.Contains(m.SerialNumber.Trim().ToUpperInvariant()))
                            && ((m.DisplayName == null) || !agentDeviceNames.Contains(m.DisplayName.Trim().ToUpperInvariant())))
                        .ToArray();

                    // The text filter runs only when a search value is given. FilterColumn is
                    // matched against entity property names, and each comparison is a
                    // case-insensitive substring match.
                    if (!string.IsNullOrEmpty(filter.FilterValue))
                    {
                        switch (filter.FilterColumn)
                        {
                            case $"{nameof(ManagedDeviceEntity.DisplayName)}":
                                managedDevices = managedDevices.Where(r =>
                                    r.DisplayName.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase))
                                .ToArray();
                                break;
                            // Devices with no UserPrincipalName are dropped here rather than
                            // matched.
                            case $"{nameof(ManagedDeviceEntity.UserPrincipalName)}":
                                managedDevices = managedDevices.Where(r =>
                                    !string.IsNullOrEmpty(r.UserPrincipalName) &&
                                    r.UserPrincipalName.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase))
                                .ToArray();
                                break;
                            case $"{nameof(ManagedDeviceEntity.Owner)}":
                                managedDevices = managedDevices.Where(r =>
                                    !string.IsNullOrEmpty(r.Owner) &&
                                    r.Owner.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase))
                                .ToArray();
                                break;
                            case $"{nameof(ManagedDeviceEntity.OperatingSystem)}":
                                managedDevices = managedDevices.Where(r =>
                                    !string.IsNullOrEmpty(r.OperatingSystem) &&
                                    r.OperatingSystem.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase))
                                .ToArray();
                                break;
                            case $"{nameof(ManagedDeviceEntity.Ownership)}":
                                managedDevices = managedDevices.Where(r =>
                                    !string.IsNullOrEmpty(r.Ownership) &&
                                    r.Ownership.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase))
                                .ToArray();
                                break;
                            // Any other column name, including a null one, searches all five text
                            // fields, and a device is kept if at least one of them contains the
                            // value.
                            default:
                                managedDevices = managedDevices.Where(r =>
                                    r.DisplayName.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase) ||
                                    (!string.IsNullOrEmpty(r.OperatingSystem) && r.OperatingSystem.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase)) ||
                                    (!string.IsNullOrEmpty(r.Owner) && r.Owner.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase)) ||
                                    (!string.IsNullOrEmpty(r.Ownership) && r.Ownership.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase)) ||
                                    (!string.IsNullOrEmpty(r.UserPrincipalName) && r.UserPrincipalName.Contains(filter.FilterValue, StringComparison.InvariantCultureIgnoreCase))
                                )
                                .ToArray();
                                break;
                        }
                    }

                    // The cutoff is midnight UTC of the current day minus the given span. Because
                    // the test is <=, a device whose last activity falls exactly on that midnight
                    // still counts as inactive.
                    if (filter.Status != UnmanagedDevicesFilter.All)
                    {
                        switch (filter.Status)
                        {
                            case UnmanagedDevicesFilter.NoContact45:
                                managedDevices = managedDevices.Where(r =>
                                    r.Activity <= DateTimeOffset.UtcNow.Date.AddDays(-45)
                                ).ToArray();
                                break;
                            case UnmanagedDevicesFilter.NoContact90:
                                managedDevices = managedDevices.Where(r =>
                                    r.Activity <= DateTimeOffset.UtcNow.Date.AddDays(-90)
                                ).ToArray();
                                break;
                            case UnmanagedDevicesFilter.NoContact180:
                                managedDevices = managedDevices.Where(r =>
                                    r.Activity <= DateTimeOffset.UtcNow.Date.AddDays(-180)
                                ).ToArray();
                                break;
                            // Any status other than All and the three listed day counts falls back
                            // to a one-year cutoff.
                            default:
                                managedDevices = managedDevices.Where(r =>
                                    r.Activity <= DateTimeOffset.UtcNow.Date.AddYears(-1)
                                ).ToArray();
                                break;
                        }
                    }

                    // When MDM devices are hidden, only devices with no management agent, or with
                    // the agent "None" in any letter case, are kept.
                    if (!filter.ShowMdm)
                    {
                        managedDevices = managedDevices.Where(r =>
                            string.IsNullOrEmpty(r.ManagementAgent) || r.ManagementAgent.Equals("None",
                                StringComparison.InvariantCultureIgnoreCase)
                        )
                           .ToArray();
                    }

                    // The list holds upper-case names because each operating system value is
                    // upper-cased before the lookup, and the whole value must match: "Android"
                    // becomes "ANDROID" and is removed, while "Windows" stays.
                    string[] mobileOs = { "IOS", "ANDROID", "IPHONE" };
                    // When mobile devices are hidden, a device with an empty or null operating
                    // system is removed as well, because the non-empty test comes first.
                    if (!filter.ShowMobile)
                    {
                        managedDevices = managedDevices.Where(r =>
                            !string.IsNullOrEmpty(r.OperatingSystem) && !mobileOs.Contains(r.OperatingSystem!.ToUpper())
                        )
                            .ToArray();
                    }

                    // The default "Name" matches none of the sort cases, so it falls through to
                    // ordering by DisplayName.
                    var sortColumn = filter.OrderBy;
                    if (string.IsNullOrEmpty(sortColumn)) sortColumn = "Name";

                    // OrderBy is read as a column and an optional direction separated by spaces;
                    // empty entries from repeated spaces are dropped, so "Owner  desc" gives
                    // ["Owner", "desc"].
                    var sortColumns = sortColumn.Split(' ')
                        .Select(x => x.Trim())
                        .Where(x => !string.IsNullOrEmpty(x))
                        .ToArray();

                    // The sort is ascending when no direction is given or when the direction is
                    // "asc" in any case; any other word, such as "desc" or "down", makes it
                    // descending.
                    var sortAscending =
                        sortColumns.Length < 2 || sortColumns[1].ToLower() == "asc";

                    // The column token is compared case-sensitively with property names, so
                    // "owner" does not match Owner and sorts by DisplayName instead.
                    switch (sortColumns[0])
                    {
                        case nameof(ManagedDeviceEntity.Owner):
                            managedDevices = sortAscending
                                ? managedDevices.OrderBy(x => x.Owner).ToArray()
                                : managedDevices.OrderByDescending(x => x.Owner).ToArray();
                            break;
                        case nameof(ManagedDeviceEntity.UserPrincipalName):
                            managedDevices = sortAscending
                                ? managedDevices.OrderBy(x => x.UserPrincipalName).ToArray()
                                : managedDevices.OrderByDescending(x => x.UserPrincipalName).ToArray();
                            break;
                        case nameof(ManagedDeviceEntity.OperatingSystem):
                            managedDevices = sortAscending
                                ? managedDevices.OrderBy(x => x.OperatingSystem).ToArray()
                                : managedDevices.OrderByDescending(x => x.OperatingSystem).ToArray();
                            break;
                        case nameof(ManagedDeviceEntity.Registered):
                            managedDevices = sortAscending
                                ? managedDevices.OrderBy(x => x.Registered).ToArray()
                                : managedDevices.OrderByDescending(x => x.Registered).ToArray();
                            break;
                        case nameof(ManagedDeviceEntity.Ownership):
                            managedDevices = sortAscending
                                ? managedDevices.OrderBy(x => x.Ownership).ToArray()
                                : managedDevices.OrderByDescending(x => x.Ownership).ToArray();
                            break;
                        default:
                            managedDevices = sortAscending
                                ? managedDevices.OrderBy(x => x.DisplayName).ToArray()
                                : managedDevices.OrderByDescending(x => x.DisplayName).ToArray();
                            break;
                    }

                    // PageIndex is zero-based: with PageIndex 2 and PageSize 25 the first 50
                    // devices are skipped and the next 25 are mapped. A page past the end yields
                    // an empty Items array while Count stays the filtered total.
                    ManagedDeviceInfo[] managedDevicesInfo =
                        managedDevices
                            .Skip(filter.PageIndex * filter.PageSize)
                            .Take(filter.PageSize)
                            .ToArray()
                            .ToArray(EsMapper.ToManagedDeviceInfo);

                    // The organization and its user are looked up once, after paging, so only the
                    // devices on this page are stamped. If either lookup returns null,
                    // Organization and CustomerName keep whatever the mapper set.
                    var org = _organizationController.Value.GetOrganization(filter.OrgItemId.Value);
                    if (org is not null)
                    {
                        var user = _userController.Value.GetUser(org.UserId);
                        if (user is not null)
                        {
                            managedDevicesInfo = managedDevicesInfo.Select(d =>
                            {
                                d.Organization = org.Name;
                                d.CustomerName = user.Username;

                                return d;
                            })
                            .ToArray();
                        }
                    }

                    // managedDevices still holds the full filtered and sorted list here, which is
                    // why its length gives the total count.
                    return new UnmanagedDevicesPaged { Count = managedDevices.Length, Items = managedDevicesInfo.ToArray() };
                }
                catch (Exception e)
                {
                    // Any failure inside the try block, including a database error, is logged on
                    // the task and answered with an empty result, so a caller sees the same shape
                    // as for an organization with no matching devices.
                    _taskManager.WriteError(e);
                    return new UnmanagedDevicesPaged();
                }
            }
        }
    }
}
