using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using O365UserLicense = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365UserLicense;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // IMicrosoftOnlineServicesController members, over the provider contract members they reach.
    public partial class MicrosoftOnlineServicesController
    {
        /// <summary>The interface's parameter order (WindowsAgentController.DeviceWinAgentSettings calls it so) for .ChangeDeviceGroup's ChangeDeviceGroup.</summary>
        public Task ChangeDeviceGroup(DeviceInfo deviceInfo, WinAgentSettings oldSettings, int newTemplateId) =>
            ChangeDeviceGroup(deviceInfo, newTemplateId, oldSettings);

        /// <summary>
        /// The risk-detection tickets of the users (ConnectWiseRiskDetectionTickets, as EsMapper.ToRiskyUser maps them):
        /// Active = users still risky, Cleared = users no longer risky, All = both (the filter is read on UserIsRisky).
        /// </summary>
        public RiskyUser[] GetActiveRiskyUsers(RiskStatusFilter filter)
        {
            using var context = _dbContextFactory.Create();
            var query = context.ConnectWiseRiskDetectionTickets.AsNoTracking();
            if (filter == RiskStatusFilter.Active)
            {
                query = query.Where(t => t.UserIsRisky);
            }
            else if (filter == RiskStatusFilter.Cleared)
            {
                query = query.Where(t => !t.UserIsRisky);
            }
            return query.OrderByDescending(t => t.CreatedDate).AsEnumerable().Select(EsMapper.ToRiskyUser).ToArray();
        }

        // The Microsoft 365 usage reports: raw CSV text of the period, the period normalized as the SharePoint site
        // usage report (.cs GetTenantSharePointSiteUsageDetail) does.
        public string GetTenantOffice365ActiveUserDetail(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetOffice365ActiveUserDetailCsv(settings, p));

        public string GetTenantEmailActivityUserDetail(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetEmailActivityUserDetailCsv(settings, p));

        public string GetTenantTeamsUserActivityUserDetail(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetTeamsUserActivityUserDetailCsv(settings, p));

        public string GetTenantOneDriveActivityUserDetail(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetOneDriveActivityUserDetailCsv(settings, p));

        public string GetTenantSharePointActivityUserDetail(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetSharePointActivityUserDetailCsv(settings, p));

        public string GetTenantOffice365ServicesUserCounts(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetOffice365ServicesUserCountsCsv(settings, p));

        public string GetTenantMailboxUsageDetail(int itemId, string period) =>
            GetUsageReportCsv(itemId, period, (proxy, settings, p) => proxy.GetMailboxUsageDetailCsv(settings, p));

        /// <summary>Whether the tenant conceals user names in its usage reports.</summary>
        public bool GetTenantReportNamesConcealed(int itemId)
        {
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
            return proxy.GetReportNamesConcealed(settings);
        }

        private string GetUsageReportCsv(int itemId, string period, Func<MicrosoftOnlineServicesProxy, OrganizationO365Settings, string, string> report)
        {
            var normalizedPeriod = NormalizeCopilotReportPeriod(period);
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
            return report(proxy, settings, normalizedPeriod);
        }

        /// <summary>
        /// One page of the tenant's sign-in log, with the rules TalleRex.EnterpriseServer's esMicrosoftOnlineServicesController documents: a
        /// time without an offset is UTC; toUtc null is now and a future end is cut at now; fromUtc null is 24 hours
        /// before the end; the start must be before the end and no earlier than 30 days ago; ipAddress must be an IPv4 or
        /// IPv6 address; result is "success", "failure" or null; no eventTypes means interactive sign-ins only;
        /// pageSize 1 to 500, 200 when not given.
        /// </summary>
        public SignInLogsPage GetTenantSignInLogsPage(int itemId, DateTime? fromUtc, DateTime? toUtc, string userPrincipalName,
            string ipAddress, string appDisplayName, string result, string[] eventTypes, int pageSize, string pageToken)
        {
            var now = DateTimeOffset.UtcNow;
            var to = toUtc.HasValue ? AsUtc(toUtc.Value) : now;
            if (to > now)
            {
                to = now;
            }
            var from = fromUtc.HasValue ? AsUtc(fromUtc.Value) : to.AddHours(-24);
            if (from >= to)
            {
                throw new ArgumentException("The start of the range must be before its end.", nameof(fromUtc));
            }
            if (from < now.AddDays(-30))
            {
                throw new ArgumentException("The sign-in log keeps 30 days: the start may be no earlier than 30 days ago.", nameof(fromUtc));
            }
            if (!string.IsNullOrEmpty(ipAddress) && (!IPAddress.TryParse(ipAddress, out var ip)
                || (ip.AddressFamily != AddressFamily.InterNetwork && ip.AddressFamily != AddressFamily.InterNetworkV6)))
            {
                throw new ArgumentException("ipAddress must be an IPv4 or IPv6 address.", nameof(ipAddress));
            }
            bool? succeeded = null;
            if (!string.IsNullOrEmpty(result))
            {
                if (string.Equals(result, "success", StringComparison.OrdinalIgnoreCase))
                {
                    succeeded = true;
                }
                else if (string.Equals(result, "failure", StringComparison.OrdinalIgnoreCase))
                {
                    succeeded = false;
                }
                else
                {
                    throw new ArgumentException("result must be \"success\", \"failure\" or empty.", nameof(result));
                }
            }
            if (pageSize == 0)
            {
                pageSize = 200;
            }
            if (pageSize < 1 || pageSize > 500)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize), "pageSize must be between 1 and 500.");
            }

            var query = new TenantSignInLogQuery
            {
                From = from,
                To = to,
                UserPrincipalName = string.IsNullOrEmpty(userPrincipalName) ? null : userPrincipalName,
                IpAddress = string.IsNullOrEmpty(ipAddress) ? null : ipAddress,
                AppDisplayName = string.IsNullOrEmpty(appDisplayName) ? null : appDisplayName,
                Succeeded = succeeded,
                EventTypes = eventTypes == null || eventTypes.Length == 0 ? new[] { "interactiveUser" } : eventTypes
            };

            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
            if (settings?.TenantId == null)
            {
                throw new InvalidOperationException("The organization has no Microsoft 365 tenant.");
            }
            return proxy.GetTenantSignInLogsPage(settings.TenantId.Value.ToString("D"), query, pageSize, pageToken);
        }

        private static DateTimeOffset AsUtc(DateTime time) =>
            new DateTimeOffset(time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc));

        /// <summary>Each account's licences as GetUserO365Licenses (.UserO365Licenses) reads them, keyed by account id.</summary>
        public Dictionary<int, O365UserLicense[]> GetUsersO365Licenses(int itemId, int[] accountIds, bool withLog = false)
        {
            var result = new Dictionary<int, O365UserLicense[]>();
            foreach (var accountId in (accountIds ?? Array.Empty<int>()).Distinct())
            {
                result[accountId] = (GetUserO365Licenses(itemId, accountId, true, withLog) ?? new List<O365UserLicense>()).ToArray();
            }
            return result;
        }

        /// <summary>The device's Windows Autopilot sync (.DefenderVulnerabilitiesAndAutopilotSync's SyncDeviceWindowsAutopilot): its status message.</summary>
        public Task<string> SyncDeviceWithWindowsAutopilot(Guid deviceGuid, int? orgItemId = null) =>
            SyncDeviceWindowsAutopilot(deviceGuid, orgItemId);

        /// <summary>Runs the single-device Autopilot sync for each device of the organization that is not deleted.</summary>
        public async Task SyncAutopilotDevices(int orgItemId)
        {
            using var t = _taskManager.StartTask(MicrosoftOnlineServices, "SYNC_AUTOPILOT_DEVICES", orgItemId);
            try
            {
                Guid[] deviceGuids;
                await using (var ctx = _dbContextFactory.Create())
                {
                    deviceGuids = await ctx.Device.AsNoTracking().Where(d => d.ItemID == orgItemId && !d.Deleted).Select(d => d.Guid).ToArrayAsync();
                }
                foreach (var deviceGuid in deviceGuids)
                {
                    var message = await SyncDeviceWindowsAutopilot(deviceGuid, orgItemId);
                    if (!string.IsNullOrEmpty(message))
                    {
                        _taskManager.Write($"Device {deviceGuid}: {message}");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>Takes every Autopilot-registered device of the organization out of Windows Autopilot.</summary>
        public async Task UnenrollDevicesFromWindowsAutopilot(int orgItemId)
        {
            using var t = _taskManager.StartTask(MicrosoftOnlineServices, "UNENROLL_DEVICES_WINDOWS_AUTOPILOT", orgItemId);
            try
            {
                var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);
                await using var ctx = _dbContextFactory.Create();
                var devices = await ctx.Device.AsNoTracking()
                    .Where(d => d.ItemID == orgItemId && !d.Deleted)
                    .Join(ctx.DeviceInfo.AsNoTracking().Where(i => i.WindowsAutopilotId != null), d => d.ID, di => di.Id, (d, di) => new { d.ID, di.AzureAdId })
                    .ToArrayAsync();
                foreach (var device in devices)
                {
                    await UnenrollDeviceFromWindowsAutopilot(device.ID, device.AzureAdId, settings, proxy, ctx);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>Takes one device (by its agent Guid) out of Windows Autopilot.</summary>
        public async Task DeleteAutopilotDevice(Guid deviceGuid)
        {
            var device = _windowsAgentController.Value.GetDevice(deviceGuid, false, null);
            if (device == null)
            {
                return;
            }
            await using var ctx = _dbContextFactory.Create();
            var deviceInfo = await ctx.DeviceInfo.FindAsync(device.ID);
            if (deviceInfo?.WindowsAutopilotId == null)
            {
                return;
            }
            var proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, device.ItemID);
            await UnenrollDeviceFromWindowsAutopilot(device.ID, deviceInfo.AzureAdId, settings, proxy, ctx);
        }

        /// <summary>
        /// Deletes the device's Autopilot registration (the provider's DeleteAutopilotDevice, found by the device's
        /// Entra id as IsDeviceAutopilotRegistered finds it) and clears the stored Autopilot id and state (.DefenderVulnerabilitiesAndAutopilotSync calls it in
        /// migration mode). Without an Entra id only the stored registration is cleared.
        /// </summary>
        private async Task UnenrollDeviceFromWindowsAutopilot(int deviceId, Guid? azureAdId, OrganizationO365Settings settings,
            MicrosoftOnlineServicesProxy service, EnterpriseServerContext ctx)
        {
            if (azureAdId != null)
            {
                await service.DeleteAutopilotDeviceAsync(settings, azureAdId.Value.ToString());
            }
            var deviceInfo = await ctx.DeviceInfo.FindAsync(deviceId);
            if (deviceInfo != null)
            {
                deviceInfo.WindowsAutopilotId = null;
                deviceInfo.WindowsAutopilotState = null;
                await ctx.SaveChangesAsync();
            }
            _taskManager.Write($"Device with ID {deviceId} was unenrolled from Windows Autopilot.");
        }
    }
}
