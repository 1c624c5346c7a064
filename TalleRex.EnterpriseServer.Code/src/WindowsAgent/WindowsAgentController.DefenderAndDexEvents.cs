/*
 * Answers device-scoped read queries: a local user's login history, Defender stats, open Defender
 * recommendations and vulnerabilities, and DEX events with their summary. Each public method first
 * runs an access check on _securityContext, directly or through the method it calls. Database
 * reads use a short-lived context from _dbContextFactory. Defender lists are reached through the
 * machine row recorded as last seen for the device. DEX events are read from the IoT hub tied to
 * the device, then filtered, sorted and paged in memory; the summary reuses that query unfiltered
 * and unpaged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Core.Server.Client;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Builds sessions for the users whose name matches the local user's caption, newest first.
        /// A session's logout is the login time of the next-newer session on the device by any
        /// user. Example: logins at 10:00 (user B), 09:00 (A) and 08:00 (A) give A two items: 09:00
        /// to 10:00 and 08:00 to 09:00.
        /// </summary>
        public DeviceActiveUsersHistoryItem[] GetLoginHistoryByLocalUserId(Guid localUserId)
        {
            using (var context = _dbContextFactory.Create())
            {
                // First throws if the id is unknown, so this lookup runs before any access check;
                // the check needs the device id found here.
                var localUser = context.DeviceLocalUser.First(x => x.Id == localUserId);
                _securityContext.CheckDeviceAccess(localUser.DeviceId);

                // Name matching can return several user GUIDs, and all of them count as this local
                // user.
                var deviceUsers = context.DeviceUsers
                    .Where(x => x.DeviceId == localUser.DeviceId && x.Name == localUser.Caption)
                    .Select(x => x.Guid)
                    .ToArray();

                // Returns early with an empty array when no device user matches the caption, so
                // history is not loaded at all.
                if (deviceUsers.Length == 0)
                    return Array.Empty<DeviceActiveUsersHistoryItem>();

                // All users' history is loaded, not only the matched ones, because the rows of
                // other users mark where a matched session ended.
                var events = context.DeviceActiveUsersHistory
                    .Where(x => x.DeviceId == localUser.DeviceId)
                    .OrderByDescending(x => x.LoginDate)
                    .ToArray();

                var result = new List<DeviceActiveUsersHistoryItem>();
                // Holds the row just visited, which is the next-newer login. It is null for the
                // newest row, whose session has no logout yet.
                DeviceActiveUsersHistoryEntity? logOut = null;

                foreach (var item in events)
                {
                    if (deviceUsers.Contains(item.UserGuid))
                    {
                        result.Add(new DeviceActiveUsersHistoryItem
                        {
                            LoginDate = item.LoginDate,
                            LogoutDate = logOut?.LoginDate
                        });
                    }

                    // Advances for every row, matched or not, so a logout can come from another
                    // user's login.
                    logOut = item;
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Only checks access and hands off to the service reached through
        /// _windowsAgentService.Value.
        /// </summary>
        public DeviceDefenderStats GetDeviceDefenderStats(Int32 deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            return _windowsAgentService.Value.GetDeviceDefenderStats(deviceId);
        }

        /// <summary>
        /// Returns null when no Defender machine is linked to the device. It returns an empty array
        /// when a machine is linked but has no unresolved recommendations. Per-machine fields come
        /// from the link row and shared fields come from the joined recommendation.
        /// </summary>
        public DeviceDefenderRecommendation[]? GetDeviceDefenderRecommendations(Int32 deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            using (var context = _dbContextFactory.Create())
            {
                var machine = context.AzureDefenderMachineDeviceLastSeen.FirstOrDefault(x => x.DeviceId == deviceId);
                if (machine == null)
                    return null;

                // ResolvedAt == null keeps only recommendations that are still open for this
                // machine.
                return context.AzureDefenderMachineRecommendation
                    .Where(x => x.MachineId == machine.Id && x.ResolvedAt == null)
                    .Include(x => x.Recommendation)
                    .Select(x => new DeviceDefenderRecommendation
                    {
                        ActiveAlert = x.Recommendation.ActiveAlert,
                        ConfigScoreImpact = x.Recommendation.ConfigScoreImpact,
                        ExposedMachinesCount = x.ExposedMachinesCount,
                        ExposureImpact = x.Recommendation.ExposureImpact,
                        NonProductivityImpactedAssets = x.Recommendation.NonProductivityImpactedAssets,
                        ProductName = x.ProductName,
                        PublicExploit = x.PublicExploit,
                        RecommendationCategory = x.Recommendation.RecommendationCategory,
                        RecommendationName = x.RecommendationName,
                        RecommendedProgram = x.Recommendation.RecommendedProgram,
                        RecommendedVendor = x.Recommendation.RecommendedVendor,
                        RecommendedVersion = x.RecommendedVersion,
                        RelatedComponent = x.RelatedComponent,
                        RemediationType = x.Recommendation.RemediationType,
                        SeverityScore = x.Recommendation.SeverityScore,
                        Status = x.Recommendation.Status,
                        SubCategory = x.Recommendation.SubCategory,
                        TotalMachineCount = x.TotalMachineCount,
                        Vendor = x.Recommendation.Vendor,
                        Weaknesses = x.Weaknesses
                    })
                    .ToArray();
            }
        }

        /// <summary>
        /// Follows the same pattern as the recommendations: null when no machine is linked,
        /// otherwise the unresolved vulnerabilities of that machine.
        /// </summary>
        public DeviceDefenderVulnerability[]? GetDeviceDefenderVulnerabilities(Int32 deviceId)
        {
            _securityContext.CheckDeviceAccess(deviceId);

            using (var context = _dbContextFactory.Create())
            {
                var machine = context.AzureDefenderMachineDeviceLastSeen.FirstOrDefault(x => x.DeviceId == deviceId);
                if (machine == null)
                    return null;

                // A missing PublishedOn or UpdatedOn becomes default(DateTime) through
                // GetValueOrDefault.
                return context.AzureDefenderMachineVulnerability
                    .Where(x => x.MachineId == machine.Id && x.ResolvedAt == null)
                    .Include(x => x.Vulnerability)
                    .Select(x => new DeviceDefenderVulnerability
                    {
                        CvssV3 = x.Vulnerability.CvssV3,
                        Description = x.Vulnerability.Description,
                        ExploitInKit = x.Vulnerability.ExploitInKit,
                        ExploitVerified = x.Vulnerability.ExploitVerified,
                        ExposedMachines = x.Vulnerability.ExposedMachines,
                        Name = x.Vulnerability.Name,
                        PublicExploit = x.Vulnerability.PublicExploit,
                        PublishedOn = x.Vulnerability.PublishedOn.GetValueOrDefault(),
                        Severity = x.Vulnerability.Severity,
                        UpdatedOn = x.Vulnerability.UpdatedOn.GetValueOrDefault()
                    })
                    .ToArray();
            }
        }

        /// <summary>
        /// Access is checked against the device's organization (ItemId), not the device id itself.
        /// </summary>
        public PagedData<DeviceDexEvent> GetDeviceDexEvents(Int32 deviceId, DateTime dateStart, DateTime dateEnd, String filterColumn, String filterValue, String sortColumn, Int32 startRow, Int32 maximumRows)
        {
            DeviceInfoLite deviceLite = GetDeviceLite(deviceId);

            _securityContext.CheckDeviceOrganizationAccess(deviceLite.ItemId);

            String iotHubConnectionString = _windowsAgentDataProvider.GetAzureIotConnectionString(deviceLite.Id);
            // A device with no IoT connection string, or whose hub entry reports IsNull, yields an
            // empty page with Total 0 rather than null.
            if (String.IsNullOrEmpty(iotHubConnectionString) || _azureIoTHub[iotHubConnectionString].IsNull)
            {
                return new PagedData<DeviceDexEvent>{ Total = 0, Data = Array.Empty<DeviceDexEvent>() };
            }

            // The pipeline is deferred until the ToArray below. The Where keeps only events in the
            // half-open window [dateStart, dateEnd). A missing ReportedAt falls back to
            // OccurredAt.
            IEnumerable<DeviceDexEvent> events = _azureIoTHub[iotHubConnectionString]
                .GetDexEvents(deviceLite.IoTName, dateStart, dateEnd)
                .Select(x => new DeviceDexEvent
                {
                    DeviceId = deviceLite.Id,
                    Category = x.Category,
                    Severity = x.Severity,
                    Source = x.Source,
                    EventId = x.EventId,
                    Level = x.Level,
                    RecordId = x.RecordId,
                    Channel = x.Channel,
                    Summary = x.Summary,
                    Details = x.Details,
                    OccurredAt = x.OccurredAt,
                    ReportedAt = x.ReportedAt ?? x.OccurredAt,
                    ApplicationName = x.ApplicationName
                })
                .Where(x => x.OccurredAt >= dateStart && x.OccurredAt < dateEnd);

            if (!String.IsNullOrEmpty(filterValue))
            {
                // Leading and trailing % are stripped, so "%error%" searches for "error" as a
                // case-insensitive substring. A value made only of % leaves an empty filter, which
                // matches every non-null text field.
                var filter = filterValue.Trim('%');

                if (!String.IsNullOrEmpty(filterColumn))
                {
                    // Text columns use substring matching, while Severity and Level must parse as
                    // enum names. Any other column name throws.
                    events = filterColumn switch
                    {
                        "ApplicationName" => events.Where(x => x.ApplicationName != null && x.ApplicationName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0),
                        "Summary" => events.Where(x => x.Summary != null && x.Summary.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0),
                        "Category" => events.Where(x => x.Category != null && x.Category.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0),
                        "Channel" => events.Where(x => x.Channel != null && x.Channel.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0),
                        "Severity" => FilterBySeverity(events, filter),
                        "Level" => FilterByLevel(events, filter),
                        _ => throw new ArgumentOutOfRangeException(nameof(filterColumn), filterColumn, "Unsupported DEX event filter column. Supported: ApplicationName, Summary, Category, Channel, Severity, Level.")
                    };
                }
                else
                {
                    // With no column given, the filter searches ApplicationName or Summary only.
                    events = events.Where(x =>
                        (x.ApplicationName != null && x.ApplicationName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0) ||
                        (x.Summary != null && x.Summary.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0));
                }
            }

            // Only the exact value "OccurredAt ASC" sorts by time ascending. Null or any unknown
            // value sorts newest first.
            IOrderedEnumerable<DeviceDexEvent> sortedEvents = sortColumn switch
            {
                "Category" => events.OrderBy(x => x.Category),
                "Severity" => events.OrderBy(x => x.Severity),
                "ApplicationName" => events.OrderBy(x => x.ApplicationName),
                "OccurredAt ASC" => events.OrderBy(x => x.OccurredAt),
                _ => events.OrderByDescending(x => x.OccurredAt)
            };

            // All matching events are materialised here, so Total counts every match before
            // paging.
            DeviceDexEvent[] arrayedEvents = sortedEvents.ToArray();
            // Example: with 35 matches, startRow 20 and maximumRows 10 return items 21 to 30, and
            // Total stays 35.
            DeviceDexEvent[] pagedEvents = arrayedEvents.Skip(startRow).Take(maximumRows).ToArray();

            return new PagedData<DeviceDexEvent>{ Total = arrayedEvents.Length, Data = pagedEvents };
        }

        /// <summary>
        /// Parses case-insensitively, so "warning" matches Warning. Enum.TryParse also accepts a
        /// numeric string. Failure throws immediately while the filter is being built, not later
        /// during enumeration.
        /// </summary>
        private static IEnumerable<DeviceDexEvent> FilterBySeverity(IEnumerable<DeviceDexEvent> events, String filter)
        {
            if (!Enum.TryParse<DeviceDexEventSeverity>(filter, true, out var severity))
            {
                throw new ArgumentOutOfRangeException(nameof(filter), filter, $"Unrecognised DEX severity. Expected one of: {String.Join(", ", Enum.GetNames(typeof(DeviceDexEventSeverity)))}.");
            }

            return events.Where(x => x.Severity == severity);
        }

        /// <summary>
        /// Mirrors FilterBySeverity for the Windows event level enum.
        /// </summary>
        private static IEnumerable<DeviceDexEvent> FilterByLevel(IEnumerable<DeviceDexEvent> events, String filter)
        {
            if (!Enum.TryParse<DeviceDexEventLevel>(filter, true, out var level))
            {
                throw new ArgumentOutOfRangeException(nameof(filter), filter, $"Unrecognised Windows event level. Expected one of: {String.Join(", ", Enum.GetNames(typeof(DeviceDexEventLevel)))}.");
            }

            return events.Where(x => x.Level == level);
        }

        public DeviceDexSummary? GetDeviceDexSummary(Int32 deviceId, DateTime dateStart, DateTime dateEnd)
        {
            // Passes no filter or sort, starts at row 0 and takes Int32.MaxValue rows, so every
            // event in the window is returned newest first. Access checks happen inside this call.
            PagedData<DeviceDexEvent>? events = GetDeviceDexEvents(deviceId, dateStart, dateEnd, null, null, null, 0, Int32.MaxValue);

            return GetDeviceDexSummary(deviceId, dateStart, dateEnd, events?.Data);
        }
    }
}
