/*
 * Keeps the local device-diagnosis ticket rows in step with ConnectWise, attaches diagnosis
 * evidence to tickets, and opens one Microsoft 365 Backup protection ticket per linked company. It
 * also wraps the ConnectWise API client for sales opportunities, schedule lookups and member
 * working hours. Each public method gets a fresh client from GetConnectWiseApiClient. Progress and
 * failures go to the shared _taskManager log. Working hours are shared through _memoryCache for
 * five minutes per user and weekday; the working-day check reads the calendar directly each time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions;
using Newtonsoft.Json;
using ScheduleEntry = ConnectWiseProxy.GeneratedProxy.ScheduleEntry;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        /// <summary>
        /// Returns how many tickets were closed locally in this run; forbidden and unchanged
        /// tickets are not counted. If the policy check fails or maxTickets is zero or negative, it
        /// returns 0 before opening the database.
        /// </summary>
        public async Task<int> RefreshOpenDeviceDiagnosisTicketsAsync(int maxTickets)
        {
            ConnectWisePolicySettingsModel policy = _connectWisePolicy.Value.GetSettings();
            if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(policy) || maxTickets <= 0)
            {
                return 0;
            }

            await using var db = _dbContextFactory.Create();
            // Ordering by LastStatusCheckedUtc ascending means the least recently checked open
            // rows come first, so with a cap of 50 and 200 open rows, repeated runs rotate through
            // all of them.
            var openTickets = await db.DeviceDiagnosisTickets
                .Where(t => t.IsTicketClosed == false)
                .OrderBy(t => t.LastStatusCheckedUtc)
                .Take(maxTickets)
                .ToListAsync();

            ConnectWiseApiClient api = GetConnectWiseApiClient();
            var closedCount = 0;
            var forbidden = 0;

            foreach (DeviceDiagnosisTicketsEntity row in openTickets)
            {
                try
                {
                    ConnectWiseTicketLookup lookup = await api.LookupTicketAsync(row.TicketId);
                    // The timestamp is set only after a successful lookup; when the lookup throws,
                    // the row keeps its old timestamp and is picked early again next run.
                    row.LastStatusCheckedUtc = DateTime.UtcNow;

                    // A 403 keeps the ticket open but records the status text, so the row still
                    // counts as checked.
                    if (lookup.Outcome == ConnectWiseTicketLookupOutcome.Forbidden)
                    {
                        row.LastStatusName = NotAccessibleStatus;
                        forbidden++;
                        continue;
                    }

                    ConnectWiseApiTicket? ticket = lookup.Ticket;

                    // A ticket that is closed, or that the member can no longer see at all
                    // (deleted in ConnectWise), is closed locally so the portal and the
                    // device view reflect reality.
                    if (ticket == null || ticket.IsClosed)
                    {
                        row.IsTicketClosed = true;
                        row.ClosedUtc = DateTime.UtcNow;
                        // A closed ticket keeps its ConnectWise status name, falling back to
                        // "Closed"; a missing ticket gets the same text StatusNameOf uses for
                        // NotFound.
                        row.LastStatusName = ticket != null ? ticket.Status?.Name ?? "Closed" : "Not found in ConnectWise";
                        closedCount++;
                        continue;
                    }

                    row.LastStatusName = ticket.Status?.Name;
                }
                catch (Exception ex)
                {
                    // The ConnectWise read failed. Leave it open and move on - remote close is best-effort.
                    _taskManager.WriteWarning(ex, $"Ticket #{row.TicketId}: status could not be read; it stays open until the next run.");
                }
            }

            // One save after the loop persists every row's changes together, including rows that
            // were only re-timestamped; rows whose lookup threw are saved unchanged.
            await db.SaveChangesAsync();

            // Forbidden tickets are summed into one warning per run rather than one per ticket.
            if (forbidden > 0)
            {
                _taskManager.WriteWarning(
                    $"{forbidden} open device diagnosis ticket(s) are not accessible to the ConnectWise API member (403) " +
                    "and were left open; check the member's board permissions.");
            }

            return closedCount;
        }

        // Map a lookup outcome to the device-listing live state. NotFound means the
        // member can no longer read the ticket (deleted in ConnectWise) -> NotFound;
        // a 403 stays Unavailable; a read ticket maps from its IsClosed flag.
        private static DiagnosisTicketLiveState LiveStateOf(ConnectWiseTicketLookup lookup) => lookup.Outcome switch
        {
            ConnectWiseTicketLookupOutcome.NotFound => DiagnosisTicketLiveState.NotFound,
            ConnectWiseTicketLookupOutcome.Forbidden => DiagnosisTicketLiveState.Unavailable,
            _ => lookup.Ticket!.IsClosed ? DiagnosisTicketLiveState.Closed : DiagnosisTicketLiveState.Open,
        };

        /// <summary>
        /// Status text that pairs with LiveStateOf and uses the same strings the refresh loop
        /// writes to LastStatusName; the default branch likewise needs lookup.Ticket to be
        /// non-null.
        /// </summary>
        private static string? StatusNameOf(ConnectWiseTicketLookup lookup) => lookup.Outcome switch
        {
            ConnectWiseTicketLookupOutcome.NotFound => "Not found in ConnectWise",
            ConnectWiseTicketLookupOutcome.Forbidden => NotAccessibleStatus,
            _ => lookup.Ticket!.Status?.Name,
        };

        // https://na.myconnectwise.net/v4_6_release/apis/3.0/... ->
        // https://na.myconnectwise.net/v4_6_release/services/system_io/Service/fv_sr100_request.rails?service_recid={0}&companyName={id}
        private static string? TicketUrlFormat(ConnectWisePolicySettingsModel policy)
        {
            // Without both the API root and the company id, no ticket link can be built and
            // callers get null.
            if (string.IsNullOrWhiteSpace(policy.ApiUrl) || string.IsNullOrWhiteSpace(policy.CompanyId))
            {
                return null;
            }

            // The ConnectWise "companyName" query parameter is the company identifier.
            var instanceRoot = string.Join("/", policy.ApiUrl.Split('/').Take(4)); // scheme://host/{instance}
            // The result is a composite format string whose {0} stays open for the ticket record
            // id. The four split pieces are the scheme with its colon, the empty piece between the
            // two slashes, the host and the first path segment, so everything after the instance
            // name is dropped. The company id is escaped because it goes into the query string.
            return instanceRoot + "/services/system_io/Service/fv_sr100_request.rails" +
                   "?service_recid={0}&companyName=" + Uri.EscapeDataString(policy.CompanyId!);
        }

        /// <summary>
        /// Null ids mean that document was not attached; Outcome is the human-readable summary
        /// built in AttachEvidenceAsync.
        /// </summary>
        private record EvidenceOutcome(int? ReportDocumentId, int? BundleDocumentId, string Outcome);

        /// <summary>
        /// Never throws for upload, read or note failures; each one is caught, logged and folded
        /// into the outcome text, so ticket creation can go on. The report is always tried first;
        /// the bundle only when includeBundle is set.
        /// </summary>
        private async Task<EvidenceOutcome> AttachEvidenceAsync(
            ConnectWiseApiClient api, int ticketId,
            DeviceDiagnosisTicketRequest request, bool includeBundle, int maxAttachmentMb)
        {
            var outcome = new StringBuilder();
            int? reportFileId = null;
            int? bundleFileId = null;

            try
            {
                var reportBytes = Encoding.UTF8.GetBytes(request.ReportMarkdown);
                reportFileId = await UploadWithTimeoutAsync(api, ticketId, reportBytes, request.ReportFileName, "text/markdown");
                // UploadWithTimeoutAsync returns null on timeout, which is reported separately
                // from a thrown failure.
                outcome.Append(reportFileId.HasValue ? "Report attached." : "Report not attached (upload timed out).");
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Ticket #{ticketId}: the diagnosis report could not be attached.");
                outcome.Append("Report not attached (" + ex.Message + ").");
            }

            if (!includeBundle)
            {
                return new(reportFileId, null, outcome.ToString());
            }

            string? bundleNotAttached = null;
            // Values of zero or below are clamped to 1 MB. Example: 25 gives 25 × 1024 × 1024 =
            // 26,214,400 bytes.
            var maxBytes = Math.Max(1, maxAttachmentMb) * 1024L * 1024L;

            // An unknown size is treated as unsendable rather than risking an oversized upload.
            if (!request.BundleSizeBytes.HasValue)
            {
                bundleNotAttached = "its size is unknown";
            }
            else if (request.BundleSizeBytes.Value > maxBytes)
            {
                // Example: a 30,000,000-byte bundle against a 25 MB limit reads "28.6 MB is over
                // the 25 MB limit"; InvariantCulture keeps the decimal point fixed.
                bundleNotAttached = string.Format(
                    CultureInfo.InvariantCulture, "{0:N1} MB is over the {1} MB limit",
                    request.BundleSizeBytes.Value / 1048576.0, maxAttachmentMb);
            }
            else
            {
                try
                {
                    // The same byte limit is passed to the read, and a null result means storage
                    // could not supply the bundle.
                    var bundle = await request.ReadBundleAsync(maxBytes);
                    if (bundle == null)
                    {
                        bundleNotAttached = "it could not be read from storage";
                    }
                    else
                    {
                        bundleFileId = await UploadWithTimeoutAsync(api, ticketId, bundle, request.BundleFileName, "application/zip");
                        if (!bundleFileId.HasValue)
                        {
                            bundleNotAttached = "the upload took longer than " + DocumentUploadTimeout.TotalSeconds + " seconds";
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Ticket #{ticketId}: the diagnostic bundle could not be attached.");
                    bundleNotAttached = "ConnectWise refused it (" + ex.Message + ")";
                }
            }

            // Any non-null reason means the bundle is missing, and the ticket gets a note pointing
            // to the device's Diagnostics tab, with the deep link when one is set.
            if (bundleNotAttached != null)
            {
                outcome.Append(" Bundle not attached: " + bundleNotAttached + ".");

                // Leave an internal note that says where the bundle can be downloaded.
                try
                {
                    // A failure here is only logged; the outcome text already records the missing
                    // bundle.
                    await AddInternalNoteAsync(ticketId,
                        "Diagnostic bundle not attached (" + bundleNotAttached + ")." +
                        (string.IsNullOrWhiteSpace(request.DeepLink)
                            ? " Download it from the device's Diagnostics tab."
                            : " Download it from the device's Diagnostics tab: " + request.DeepLink));
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Ticket #{ticketId}: the bundle fallback note could not be added.");
                }
            }
            else
            {
                outcome.Append(" Bundle attached.");
            }

            // Example outcome: "Report attached. Bundle not attached: its size is unknown."
            return new(reportFileId, bundleFileId, outcome.ToString());
        }

        /// <summary>
        /// Races the upload against a DocumentUploadTimeout delay and returns null if the delay
        /// wins. The upload is not cancelled and may still complete in ConnectWise afterwards.
        /// </summary>
        private async Task<int?> UploadWithTimeoutAsync(ConnectWiseApiClient api, int ticketId, byte[] bytes, string fileName, string contentType)
        {
            var upload = UploadDocument(ticketId, bytes, fileName, contentType, api);
            var completed = await Task.WhenAny(upload, Task.Delay(DocumentUploadTimeout));
            if (completed != upload)
            {
                // Observe late completion so it does not surface as an unobserved exception.
                _ = upload.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                return null;
            }

            // Awaiting the finished task returns its id or rethrows its exception to the caller.
            return await upload;
        }

        /// <summary>
        /// Strings at or under max are returned as they are; "abcdef" with max 3 becomes "abc".
        /// </summary>
        private static string Truncate(string value, int max) =>
            value != null && value.Length > max ? value[..max] : value;

        /// <summary>
        /// Logs the reason and returns an outcome with no ticket or document ids, prefixed "No
        /// ticket: ".
        /// </summary>
        private DeviceDiagnosisTicketOutcome Skip(string reason)
        {
            _taskManager.Write($"No device diagnosis ticket: {reason}.");
            return new DeviceDiagnosisTicketOutcome(null, null, "No ticket: " + reason);
        }

        /// <summary>
        /// Acts only when the report has critical findings. It then needs a valid ConnectWise
        /// policy, a linked company and no open ticket for that company whose summary starts with
        /// the backup prefix; each missing condition logs and returns without error.
        /// </summary>
        public async Task EnsureM365BackupProtectionTicketAsync(int orgItemId, M365BackupRegressionReport report)
        {
            if (report.CriticalFindings.Count == 0)
            {
                return;
            }

            var policySettings = _connectWisePolicy.Value.GetSettings();
            if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(policySettings))
            {
                _taskManager.Write(
                    $"EnsureM365BackupProtectionTicketAsync: ConnectWise integration isn't configured - skipping (OrgItemId={orgItemId}).");
                return;
            }

            CustomerCwCompanyRef? companyRef = await GetCustomerCompanyForOrgAsync(orgItemId);
            if (companyRef == null)
            {
                _taskManager.Write(
                    $"EnsureM365BackupProtectionTicketAsync: OrgItemId={orgItemId} has no linked ConnectWise company - skipping.");
                return;
            }

            ConnectWiseApiClient api = GetConnectWiseApiClient();

            // One open ticket per organization: if the monitor is still detecting the
            // same problem, the existing ticket _is_ the record - never open another.
            IList<Ticket>? openTickets = await api.GetOpenTicketsBySummaryPrefixAsync(
                companyRef.Identifier, M365BackupTicketSummaryPrefix);
            // The match is by summary prefix, and the summary adds only the company name after it.
            // A renamed company therefore still matches its earlier ticket.
            if (openTickets is not null && openTickets.Count > 0)
            {
                _taskManager.Write(
                    $"EnsureM365BackupProtectionTicketAsync: an open ticket already exists for company '{companyRef.Identifier}' - skipping (ticket #{openTickets[0].Id}).");
                return;
            }

            // If the company cannot be read, its identifier stands in for the name in the summary.
            string companyName = (await api.GetCompanyAsync(companyRef.Identifier))?.Name ?? companyRef.Identifier;

            // Board, type, subtype, priority and budget come from the auth-failure connector
            // settings; any missing text setting becomes an empty string.
            var model = new ConnectWiseApiCreateTicketModel
            {
                CompanyIdentifier = companyRef.Identifier,
                Summary = M365BackupTicketSummaryPrefix + " - " + companyName,
                InitialDescription = BuildM365BackupTicketDescription(report),
                BoardName = policySettings?.TicketConnectorAuthFailureBoardName ?? string.Empty,
                TypeName = policySettings?.TicketConnectorAuthFailureTypeName ?? string.Empty,
                SubTypeName = policySettings?.TicketConnectorAuthFailureSubTypeName ?? string.Empty,
                PriorityName = policySettings?.TicketConnectorAuthFailurePriorityName ?? string.Empty,
                BudgetHours = policySettings?.TicketConnectorAuthFailureBudgetHours,
            };

            int ticketId = await CreateTicketAsync(model);
            _taskManager.Write(
                $"EnsureM365BackupProtectionTicketAsync: created ConnectWise ticket #{ticketId} for company '{companyRef.Identifier}' ({report.CriticalFindings.Count} critical finding(s)).");
        }

        /// <summary>
        /// Lists every finding in the report, not only critical ones, sorted by descending
        /// severity, then adds a service and unit summary when the current state is known.
        /// </summary>
        private static string BuildM365BackupTicketDescription(M365BackupRegressionReport report)
        {
            var sb = new StringBuilder();

            // The "u" specifier writes the time in universal sortable form, yyyy-MM-dd HH:mm:ssZ,
            // so it reads the same whatever the server culture.
            sb.AppendLine($"The Microsoft 365 Backup protection monitor found data that is NOT being backed up for {report.OrgName} (OrgItemId {report.OrgItemId}) at {report.CheckedDateTimeUtc:u}.");
            sb.AppendLine();

            foreach (M365BackupRegressionFinding finding in report.Findings.OrderByDescending(f => f.Severity))
            {
                sb.AppendLine($"- [{finding.Severity}] {finding.Kind}: {finding.Message}");
            }

            if (report.Current != null)
            {
                sb.AppendLine();
                sb.AppendLine(
                    $"Service: {report.Current.ServiceStatus}/{report.Current.DisableReason}, billed: {report.Current.BackupServiceConsumer}, " +
                    $"protected units: {report.Current.ProtectedUnits}/{report.Current.TotalUnits}.");
            }

            sb.AppendLine();
            sb.AppendLine("Open the organization in TalleRex > Microsoft 365 Backup > Overview for the cause and the fix.");

            return sb.ToString();
        }

        /// <summary>
        /// Logs the request under its own task scope and returns the new opportunity id from the
        /// client; any failure is logged and rethrown unchanged.
        /// </summary>
        public async Task<int> AddOpportunity(int ticketId, string text, string status, string stage, string type = null)
        {
            // The ticket id becomes the task's third argument, formatted with the current culture.
            using var taskManager = _taskManager.StartTask("CONNECT_WISE", "ADD_SALES_OPPORTUNITY_FOR_TICKET", ticketId.ToString(CultureInfo.CurrentCulture));

            try
            {
                _taskManager.Write($"Adding new Sales Opportunity for Ticket {ticketId}. " +
                $"Text: '{text}'. " +
                $"Status: '{status}'. " +
                $"Stage: '{stage}'. " +
                $"Type: '{type}'");

                var model = new ConnectWiseApiAddOpportunityModel
                {
                    TicketId = ticketId,
                    Text = text,
                    Status = status,
                    Stage = stage,
                    Type = type
                };

                ConnectWiseApiClient connectWiseApiClient = GetConnectWiseApiClient();
                return await connectWiseApiClient.AddTicketOpportunity(model);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "AddOpportunity error");
                throw;
            }
        }

        /// <summary>
        /// Returns the client's list as-is after logging its count; errors are logged and rethrown.
        /// </summary>
        public async Task<List<string>> GetOpportunityTypes()
        {
            using var taskManager = _taskManager.StartTask("CONNECT_WISE", "GET_SALES_OPPORTUNITY_TYPES");

            try
            {
                ConnectWiseApiClient client = GetConnectWiseApiClient();
                List<string> types = await client.GetOpportunityTypes();
                _taskManager.Write($"{types.Count} active opportunity type(s)");
                return types;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "GetOpportunityTypes error");
                throw;
            }
        }

        /// <summary>
        /// Creates a new opportunity in ConnectWise.
        /// </summary>
        /// <param name="opportunityOptions">The opportunity options model</param>
        /// <param name="companyId">The company identifier of the opportunity to add.</param>
        /// <returns>The ID of the newly added Opportunity.</returns>
        public async Task<int> CreateOpportunityAsync(CreateOpportunityOptions opportunityOptions, string companyId)
        {
            // Serializing the options to JSON records the full request in the task log before the
            // call.
            using var taskManager = _taskManager.StartTask("CONNECT_WISE", "CREATE_SALES_OPPORTUNITY");

            try
            {
                _taskManager.Write($"Create new Opportunity '{opportunityOptions.Notes}'");
                _taskManager.WriteParameter("companyId", companyId);
                _taskManager.WriteParameter("opportunityOptions", JsonConvert.SerializeObject(opportunityOptions));

                ConnectWiseApiClient connectWiseApiClient = GetConnectWiseApiClient();
                return await connectWiseApiClient.CreateOpportunityAsync(opportunityOptions, companyId);
            }
            catch (NoDefaultContactException)
            {
                throw;
            }
            catch (NoOpportunitySalesRepException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "CreateOpportunity error");
                throw;
            }
        }

        /// <summary>
        /// Thin pass-through with no logging or task scope; exceptions from the client reach the
        /// caller.
        /// </summary>
        public async Task<Models.OpportunitiesReport.OpportunitiesReport> GetOpportunityAsync(int opportunityId)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            return await client.GetOpportunityAsync(opportunityId);
        }

        /// <summary>
        /// Reads an opportunity, but returns null - instead of throwing - when it cannot be
        /// loaded. Best-effort status sync for proposal closing.
        /// </summary>
        public async Task<Models.OpportunitiesReport.OpportunitiesReport> TryGetOpportunityAsync(int opportunityId)
        {
            // Null handling lives in the client; this method adds nothing on top.
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            return await client.TryGetOpportunityAsync(opportunityId);
        }

        public async Task<IEnumerable<CwScheduleEntry>> GetSchedules(string user, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            IEnumerable<ScheduleEntry> schedules = await client.GetSchedules(user, startDate, endDate);
            // Each generated-proxy ScheduleEntry is mapped to the server's CwScheduleEntry model.
            return EsMapper.ToList(schedules, EsMapper.ToCwScheduleEntry);
        }

        public async Task<IEnumerable<CwScheduleEntry>> GetSchedulesByType(string user, string type, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            IEnumerable<ScheduleEntry> schedules = await client.GetSchedulesByType(user, type, startDate, endDate);
            return EsMapper.ToList(schedules, EsMapper.ToCwScheduleEntry);
        }

        public async Task<IEnumerable<CwScheduleEntry>> GetDailySchedules(string user, DateTime day)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            // GetDayStart and GetDayEnd give the range bounds for the given day.
            IEnumerable<ScheduleEntry> schedules = await client.GetSchedules(user, day.GetDayStart(), day.GetDayEnd());
            return EsMapper.ToList(schedules, EsMapper.ToCwScheduleEntry);
        }

        public async Task<CwScheduleEntry> GetNextFreeSchedule(string user)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            return await client.GetNextFreeSchedule(user);
        }

        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervals(string user)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            // The fixed 20 is passed through to the client as is.
            return await client.GetNextFreeScheduleIntervals(user, 20);
        }

        /// <summary>
        /// Forwards every parameter and its default value to the client unchanged.
        /// </summary>
        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervalsTimeZoneAware(string user, int bufferTimeBetweenAppointments = 120, int sizeOfAppointmentSlots = 15, int maxDaysToSchedule = 14, int count = 20, int maxAppointmentsPerDayPercent = 0, int blockLengthMinutes = 0)
        {
            ConnectWiseApiClient client = GetConnectWiseApiClient();
            return await client.GetNextFreeScheduleIntervalsTimeZoneAware(user, bufferTimeBetweenAppointments, sizeOfAppointmentSlots, maxDaysToSchedule, count, maxAppointmentsPerDayPercent, blockLengthMinutes);
        }

        /// <summary>
        /// Checks if a user is marked working for a specific date (not just that
        /// they have a weekly shift definition).
        ///
        /// The weekly calendar response from GetUserBusinessHoursCalendarAsync
        /// exposes the user's per-weekday shift, and GetStartEndTimes returns
        /// (Zero,Zero) for days without a shift.
        /// </summary>
        public async Task<bool> IsUserWorkingDay(string userIdentifier, DateTime date)
        {
            // Unlike GetUserWorkingHoursAsync this reads the calendar on every call and does not
            // use the cache.
            try
            {
                ConnectWiseApiClient client = GetConnectWiseApiClient();
                var calendar = await client.GetBusinessHoursCalendarForMemberAsync(userIdentifier);
                (TimeSpan startTimeOfDay, TimeSpan endTimeOfDay) = GetStartEndTimes(calendar, date.DayOfWeek);
                // A day counts as working when either bound is non-zero, since (Zero, Zero) is how
                // a day with no shift is reported.
                return startTimeOfDay != TimeSpan.Zero || endTimeOfDay != TimeSpan.Zero;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Failed to check working day for user " + userIdentifier + ": " + ex.Message);
                // On error, fall back to SAT/SUN - same semantics as GetUserWorkingHoursAsync.
                return date.DayOfWeek != DayOfWeek.Sunday && date.DayOfWeek != DayOfWeek.Saturday;
            }
        }

        public async Task<(TimeSpan Start, TimeSpan End)> GetUserWorkingHoursAsync(string userIdentifier, DateTime date)
        {
            // The key uses the weekday number (Sunday 0 to Saturday 6), so every Monday shares one
            // entry, for example "cw-working-hours:{user}:1".
            var cacheKey = $"cw-working-hours:{userIdentifier}:{(int)date.DayOfWeek}";
            if (_memoryCache.TryGetValue(cacheKey, out (TimeSpan start, TimeSpan end) cached))
            {
                return cached;
            }

            try
            {
                ConnectWiseApiClient client = GetConnectWiseApiClient();
                var calendar = await client.GetBusinessHoursCalendarForMemberAsync(userIdentifier);
                (TimeSpan startTimeOfDay, TimeSpan endTimeOfDay) = GetStartEndTimes(calendar, date.DayOfWeek);
                // Only successful reads are cached, for five minutes; fallback values are not, so
                // the calendar is asked again on the next call after an error.
                _memoryCache.Set(cacheKey, (startTimeOfDay, endTimeOfDay), TimeSpan.FromMinutes(5));
                _taskManager.Write($"User {userIdentifier} working hours for {date:yyyy-MM-dd} ({date.DayOfWeek}): {startTimeOfDay} - {endTimeOfDay}");
                return (startTimeOfDay, endTimeOfDay);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Failed to get working hours for user {userIdentifier}: {ex.Message}. Using default hours.");
                // Default fallback: 8:30am-5:30pm. Weekends get (Zero,Zero) so
                // callers can tell "off duty all day" from "no calendar data".
                if (date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday)
                    return (TimeSpan.Zero, TimeSpan.Zero);
                // Weekday fallback hours are 08:30 to 17:30 as times of day.
                return (new TimeSpan(8, 30, 0), new TimeSpan(17, 30, 0));
            }
        }
    }
}
