/*
 * Reads Defender triage data for one organization item: hunting-table availability and columns,
 * automated investigations, remediation activities, custom indicators, file and IP statistics, and
 * the devices behind an address or name. Each public method hands a lambda to RunDefenderRead with
 * an operation code and a description, and the lambda receives the mos and settings it calls
 * through. Inside, most reads follow one order: an optional full-access check on the tenant app, a
 * GET built by DefenderTriageRequests, EnsureSuccess naming the permission to report, then parsing
 * by DefenderTriageJson. The three list methods share offset paging through SkipPage and
 * SkipCursor, keyed by a list name and the item id.
 */
using TalleRex.Base.MvcWebApi;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;
using TalleRex.Providers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Defender triage: the automated investigations, the remediation activities, the custom
    /// indicators, and the facts behind them - the catalog of the tenant's hunting tables,
    /// the file and IP statistics in the tenant, the machines that held an address.
    /// Read methods only.
    /// </summary>
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Works in two independent phases: the availability probe always runs, and the columns of
        /// one table are read only when a table was named. A failure in either phase becomes a note
        /// on the schema instead of failing the call.
        /// </summary>
        public DefenderHuntingSchema GetDefenderHuntingSchema(int itemId, string table)
        {
            // The table name is resolved before RunDefenderRead is entered, so whatever
            // CanonicalTable does with the name happens outside the read. A blank name asks for
            // the catalog alone.
            var canonical = string.IsNullOrWhiteSpace(table) ? null : DefenderHuntingCatalog.CanonicalTable(table);
            return RunDefenderRead(itemId, "GET_DEFENDER_HUNTING_SCHEMA", "The Defender hunting schema", (mos, settings) =>
            {
                var schema = new DefenderHuntingSchema();
                try
                {
                    // One probe query covers every catalog table; its parsed result feeds
                    // FromProbe, and AvailabilityChecked marks the list as certified against this
                    // tenant.
                    var probe = mos.ExecuteDefenderHuntingQuery(settings, DefenderHuntingCatalog.ProbeQuery);
                    schema.Tables = DefenderHuntingCatalog.FromProbe(DefenderHuntingCatalog.ParseProbe(probe));
                    schema.AvailabilityChecked = true;
                }
                // A tenant without any of the probed tables: the catalog reports them all as absent.
                catch (Exception exception) when (DefenderHuntingCatalog.IsNoTableError(exception.Message))
                {
                    // An empty dictionary means no table was counted, so FromProbe sees every
                    // table as absent while the result still counts as checked.
                    schema.Tables = DefenderHuntingCatalog.FromProbe(new Dictionary<string, long>());
                    schema.AvailabilityChecked = true;
                }
                // Any other failure means the hunting schema itself is unreachable; the catalog is offered uncertified.
                catch (Exception exception)
                {
                    // The filtered catch must sit before this general one because catch clauses
                    // are tried in order. Only this path logs a warning with the organization id,
                    // and only this path leaves AvailabilityChecked false.
                    _taskManager.WriteWarning($"Hunting table availability probe failed for organization {itemId}: {exception.Message}");
                    schema.Tables = DefenderHuntingCatalog.Unchecked();
                    schema.AvailabilityChecked = false;
                    schema.AvailabilityNote = "Table availability could not be checked for this tenant (Advanced Hunting did not answer the probe): "
                        + DefenderTriageErrors.MicrosoftMessage(exception.Message);
                }
                if (canonical != null)
                {
                    schema.Table = canonical;
                    // Failures from either columns query are caught here, so the table list from
                    // the probe is still returned with a ColumnsNote.
                    try
                    {
                        schema.Columns = DefenderHuntingCatalog.ParseColumns(mos.ExecuteDefenderHuntingQuery(settings, DefenderHuntingCatalog.ColumnsQuery(canonical)));
                        // No columns from the columns query: fall back to the schema query.
                        if (schema.Columns.Count == 0)
                            schema.Columns = DefenderTriageJson.HuntingSchema(mos.ExecuteDefenderHuntingQuery(settings, DefenderHuntingCatalog.SchemaFallbackQuery(canonical)));
                        // Reached after both queries when the fallback also came back empty, so
                        // the note means neither query named a column.
                        if (schema.Columns.Count == 0)
                            schema.ColumnsNote = $"Advanced Hunting returned no columns for {canonical}.";
                    }
                    catch (Exception exception)
                    {
                        // Only the part of the message that MicrosoftMessage extracts reaches the
                        // caller.
                        schema.ColumnsNote = $"The columns of {canonical} could not be read in this tenant: {DefenderTriageErrors.MicrosoftMessage(exception.Message)}";
                    }
                }
                return schema;
            });
        }

        public DefenderInvestigationPage ListDefenderInvestigations(int itemId, string state, string machineId, string triggeringAlertId, DateTime? startedAfter, DateTime? startedBefore, string cursor, int? top)
        {
            return RunDefenderRead(itemId, "LIST_DEFENDER_INVESTIGATIONS", "Defender automated investigations", (mos, settings) =>
            {
                // The check runs before the cursor is decoded and before any request, so its
                // outcome is settled without a Defender call. It is given the read-only flag and
                // the read-write alert permission to name.
                DefenderTriageErrors.EnsureFullAccessTenantApp(settings.AppPermissionsReadOnly, "Defender automated investigations", PermissionAlertReadWrite);
                // The list name and item id passed here match those given to SkipCursor below,
                // which ties a cursor to this list and this organization.
                var (skip, pageSize) = SkipPage(cursor, "investigations", itemId, top);
                var response = mos.GetDefenderEndpointResource(settings,
                    DefenderTriageRequests.InvestigationList(state, machineId, triggeringAlertId, startedAfter, startedBefore, skip, pageSize));
                DefenderTriageErrors.EnsureSuccess(response, "Defender automated investigations", PermissionAlertReadWrite);
                var batch = DefenderTriageJson.ParseInvestigations(response.Content);
                return new DefenderInvestigationPage
                {
                    Investigations = batch,
                    NextCursor = DefenderTriageRequests.SkipCursor("investigations", itemId, batch.Count, skip, pageSize)
                };
            });
        }

        public DefenderInvestigation GetDefenderInvestigation(int itemId, string investigationId)
        {
            // The description is built once and reused for the full-access check, the success
            // check and RunDefenderRead, so all messages name the same investigation.
            var what = $"Defender automated investigation {investigationId}";
            return RunDefenderRead(itemId, "GET_DEFENDER_INVESTIGATION", what, (mos, settings) =>
            {
                DefenderTriageErrors.EnsureFullAccessTenantApp(settings.AppPermissionsReadOnly, what, PermissionAlertReadWrite);
                var response = mos.GetDefenderEndpointResource(settings, DefenderTriageRequests.Investigation(investigationId));
                DefenderTriageErrors.EnsureSuccess(response, what, PermissionAlertReadWrite);
                return DefenderTriageJson.ParseInvestigation(response.Content);
            });
        }

        /// <summary>
        /// Unlike investigations and indicators, there is no full-access check here; the only
        /// permission named is PermissionRemediationTasksRead, reported through EnsureSuccess.
        /// </summary>
        public DefenderRemediationActivityPage ListDefenderRemediationActivities(int itemId, string status, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top)
        {
            return RunDefenderRead(itemId, "LIST_DEFENDER_REMEDIATION_ACTIVITIES", "Defender remediation activities", (mos, settings) =>
            {
                var (skip, pageSize) = SkipPage(cursor, "remediation", itemId, top);
                var response = mos.GetDefenderEndpointResource(settings,
                    DefenderTriageRequests.RemediationActivityList(status, createdAfter, createdBefore, skip, pageSize));
                DefenderTriageErrors.EnsureSuccess(response, "Defender remediation activities", PermissionRemediationTasksRead);
                var batch = DefenderTriageJson.ParseRemediationActivities(response.Content);
                return new DefenderRemediationActivityPage
                {
                    Activities = batch,
                    NextCursor = DefenderTriageRequests.SkipCursor("remediation", itemId, batch.Count, skip, pageSize)
                };
            });
        }

        public DefenderIndicatorPage ListDefenderIndicators(int itemId, string indicatorType, string indicatorValue, string action, string severity, string title, DateTime? createdAfter, DateTime? createdBefore, string cursor, int? top)
        {
            return RunDefenderRead(itemId, "LIST_DEFENDER_INDICATORS", "Defender custom indicators", (mos, settings) =>
            {
                DefenderTriageErrors.EnsureFullAccessTenantApp(settings.AppPermissionsReadOnly, "Defender custom indicators", PermissionTiReadWrite);
                var (skip, pageSize) = SkipPage(cursor, "indicators", itemId, top);
                var response = mos.GetDefenderEndpointResource(settings,
                    DefenderTriageRequests.IndicatorList(indicatorType, indicatorValue, action, severity, title, createdAfter, createdBefore, skip, pageSize));
                DefenderTriageErrors.EnsureSuccess(response, "Defender custom indicators", PermissionTiReadWrite);
                var batch = DefenderTriageJson.ParseIndicators(response.Content);
                return new DefenderIndicatorPage
                {
                    Indicators = batch,
                    NextCursor = DefenderTriageRequests.SkipCursor("indicators", itemId, batch.Count, skip, pageSize)
                };
            });
        }

        public DefenderFileInfo GetDefenderFileInfo(int itemId, string hash, int? lookBackHours)
        {
            // The hash and look-back window are resolved before the read starts; the normalized
            // hash is used in both request paths and in every message.
            var normalized = DefenderTriageRequests.Hash(hash);
            var hours = DefenderTriageRequests.LookBack(lookBackHours);
            var what = $"Defender file information for {normalized}";
            return RunDefenderRead(itemId, "GET_DEFENDER_FILE_INFO", what, (mos, settings) =>
            {
                var fileResponse = mos.GetDefenderEndpointResource(settings, DefenderTriageRequests.File(normalized));
                // A hash Defender has never seen has no record: an unknown file, not a broken question.
                if (fileResponse?.StatusCode == 404)
                    throw CallerFacingError.Mark(new KeyNotFoundException($"Microsoft has no record of the file {normalized} (Defender knows it neither globally nor in this tenant)."), 400);
                // After the 404 case, every other failed status goes through EnsureSuccess, so
                // only a missing record becomes the 400 error above.
                DefenderTriageErrors.EnsureSuccess(fileResponse, what, PermissionFileRead);
                var info = DefenderTriageJson.ParseFile(fileResponse.Content);
                // Set before the statistics call so the returned info reports its window even when
                // the statistics are absent or fail.
                info.LookBackHours = hours;
                var statisticsResponse = mos.GetDefenderEndpointResource(settings, DefenderTriageRequests.FileStatistics(normalized, hours));
                // A 404 here means no device in the tenant saw the file: with hours at 24 the note
                // reads "in the last 24 hours" and OrgPrevalence is 0.
                if (statisticsResponse?.StatusCode == 404)
                {
                    info.OrgPrevalence = 0;
                    info.StatisticsNote = $"No device in this tenant saw the file in the last {hours} hours.";
                }
                else
                {
                    try
                    {
                        DefenderTriageErrors.EnsureSuccess(statisticsResponse, $"Tenant statistics for the file {normalized}", PermissionFileRead);
                        DefenderTriageJson.ApplyFileStatistics(info, statisticsResponse.Content);
                    }
                    // The file information is returned either way: a failed statistics call is reported, not fatal.
                    catch (Exception exception) when (exception is InvalidOperationException or InsufficientTenantApiPermissionsException or ArgumentException)
                    {
                        info.StatisticsNote = exception.Message;
                    }
                }
                return info;
            });
        }

        public DefenderIpStatistics GetDefenderIpStatistics(int itemId, string ipAddress, int? lookBackHours)
        {
            var ip = DefenderTriageRequests.Ip(ipAddress);
            var hours = DefenderTriageRequests.LookBack(lookBackHours);
            var what = $"Defender statistics for IP {ip}";
            return RunDefenderRead(itemId, "GET_DEFENDER_IP_STATISTICS", what, (mos, settings) =>
            {
                var response = mos.GetDefenderEndpointResource(settings, DefenderTriageRequests.IpStatistics(ip, hours));
                DefenderTriageErrors.EnsureSuccess(response, what, PermissionIpRead);
                // The resolved IP and hours are passed to the parser along with the content.
                return DefenderTriageJson.ParseIpStatistics(response.Content, ip, hours);
            });
        }

        public DefenderMachinesByIp FindDefenderMachinesByIp(int itemId, string ipAddress, DateTime timestampUtc)
        {
            var ip = DefenderTriageRequests.Ip(ipAddress);
            var what = $"Defender devices that held IP {ip}";
            // The path is built outside the lambda from the requested timestamp and the current
            // instant from _clock in UTC, so both times are fixed before RunDefenderRead starts.
            var path = DefenderTriageRequests.FindMachinesByIp(ip, timestampUtc, _clock.GetCurrentInstant().ToDateTimeUtc());
            return RunDefenderRead(itemId, "FIND_DEFENDER_MACHINES_BY_IP", what, (mos, settings) =>
            {
                DefenderTriageErrors.EnsureFullAccessTenantApp(settings.AppPermissionsReadOnly, what, PermissionMachineReadWrite);
                var response = mos.GetDefenderEndpointResource(settings, path);
                // The result is created before the 404 test so that a 404 still returns the IP and
                // the UTC timestamp, with Machines never assigned.
                var result = new DefenderMachinesByIp { IpAddress = ip, TimestampUtc = DefenderTriageRequests.AsUtc(timestampUtc) };
                if (response?.StatusCode == 404) return result;
                DefenderTriageErrors.EnsureSuccess(response, what, PermissionMachineReadWrite);
                result.Machines = DefenderTriageJson.ParseMachines(response.Content);
                // Both machine lookups pass the parsed machines with the item id to
                // LinkTalleRexDevices before returning them.
                LinkTalleRexDevices(itemId, result.Machines);
                return result;
            });
        }

        public List<DefenderMachine> FindDefenderMachines(int itemId, string machine)
        {
            var what = $"Defender device '{machine}'";
            // The lookup path comes from the caller's text as given; no normalization step is
            // applied, unlike the IP and hash reads.
            var path = DefenderTriageRequests.MachineLookup(machine);
            return RunDefenderRead(itemId, "FIND_DEFENDER_MACHINES", what, (mos, settings) =>
            {
                var response = mos.GetDefenderEndpointResource(settings, path);
                // A 404 becomes an empty list rather than an error. This lookup has no full-access
                // check and names the read-only machine permission, where the IP lookup names the
                // read-write one.
                if (response?.StatusCode == 404) return new List<DefenderMachine>();
                DefenderTriageErrors.EnsureSuccess(response, what, PermissionMachineRead);
                var machines = DefenderTriageJson.ParseMachines(response.Content);
                LinkTalleRexDevices(itemId, machines);
                return machines;
            });
        }

        /// <summary>Cursor-driven pages continue where the cursor points; otherwise the first page starts at zero with the caller's top (clamped).</summary>
        private static (int Skip, int PageSize) SkipPage(string cursor, string list, int itemId, int? top)
        {
            // A cursor supplies both skip and page size, so top only affects the first page. For
            // example, a null cursor with top 500 starts at skip 0 with whatever PageSize returns
            // for 500 against its 100 argument.
            return string.IsNullOrEmpty(cursor)
                ? (0, DefenderTriageRequests.PageSize(top, 100))
                : DefenderTriageRequests.SkipFromCursor(cursor, list, itemId);
        }
    }
}
