/*
 * Turns one organization's filtered Azure risk detections into ConnectWise tickets and returns a
 * report of what was done or, in test mode, what would be done. The sync first marks local ticket
 * rows closed when their ConnectWise ticket has closed. It then builds a ticket for each detection
 * and, outside test mode, runs CreateOrUpdateRiskyTicketWithTransaction. That call opens a new
 * ticket, or appends the detection to the user's open ticket and raises its priority, and then
 * sends the ticket to ImportSocTicketToAzureSearch. The ConnectWiseRiskDetectionTickets table,
 * keyed by Azure object id with a Closed flag, is the state these methods share.
 */
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Does not throw: failures while fetching detections, opening the context or running the
        /// closing pass are logged and end with the report collected so far, which is empty then.
        /// Failures for a single detection are caught further down and do not reach this handler.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunRiskDetectionsSyncForOrganization(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start risk detections sync for organization id:{orgId}.");

            var result = new ConnectWiseSyncTicketsInfoReportData();
            try
            {
                // A null or empty list ends the sync here, so the closing pass in
                // RunRiskDetectionsAddingToConnectWise is skipped for this run.
                var riskDetections = _microsoftOnlineServicesController.Value.GetRiskDetectionsFiltered(orgId);
                _taskManager.Write($"Risk Detections count:{riskDetections?.Count}");
                if (riskDetections == null || riskDetections.Count == 0)
                {
                    return result;
                }

                result.Items.AddRange(RunRiskDetectionsAddingToConnectWise(
                    orgId,
                    customerConnectWiseCompanyId,
                    connectWiseApiClient,
                    connectWisePolicySettings,
                    riskDetections,
                    organizationAzureSecuritySettings,
                    inputData));
            }
            catch (Exception ex)
            {
                // The test runs on the whole exception text, inner exceptions and stack included,
                // so any failure whose text mentions Forbidden is logged as a warning rather than
                // an error.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning(
                        $"Risk detections sync not authorized (tenant may lack required license). Organization id:{orgId}.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on risk detections sync for organization id:{orgId}.");
                }
            }
            finally
            {
                _taskManager.Write($"End risk detections sync for organization id:{orgId}.");
            }

            return result;
        }

        /// <summary>
        /// Runs the closing pass once, then handles each detection separately. A failing detection
        /// is logged and left out of the returned list, and the loop moves on to the next one.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunRiskDetectionsAddingToConnectWise(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<RiskDetection> riskDetections,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            if (riskDetections == null || riskDetections.Count == 0)
            {
                _taskManager.Write("All risk detections are already synced.");
                return Array.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();
            _taskManager.Write($"Start adding '{riskDetections.Count}' risk detection(s) to ConnectWise.");
            // One context serves the closing pass and every detection, so rows marked closed here
            // are already seen by the open-ticket lookups that follow.
            using (var db = _dbContextFactory.Create())
            {
                // This must come before the loop. Without it, a user whose ticket was closed in
                // ConnectWise would still have an open row, and new detections would be appended
                // to the closed ticket instead of opening a new one.
                CloseCompletedRiskDetectionsTickets(inputData.TestMode, db, connectWiseApiClient, connectWisePolicySettings);
                foreach (var rd in riskDetections)
                {
                    try
                    {
                        // The priority comes from the detection's own risk level. An open ticket
                        // that receives this detection later gets its priority recomputed from its
                        // whole description.
                        var newTicket = new ConnectWiseApiCreateTicketModel
                        {
                            Summary = BuildRiskDetectionSummary(rd),
                            InitialDescription = BuildRiskDetectionInitialDescription(rd),
                            CompanyIdentifier = customerConnectWiseCompanyId,
                            BoardName = connectWisePolicySettings.TicketRiskDetectionBoardName,
                            TypeName = connectWisePolicySettings.TicketRiskDetectionTypeName,
                            SubTypeName = connectWisePolicySettings.TicketRiskDetectionSubTypeName,
                            PriorityName = GetTicketRiskDetectionPriorityName(connectWisePolicySettings, rd),
                            BudgetHours = connectWisePolicySettings.TicketRiskDetectionBudgetHours,
                            ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                        };
                        // The report copies every ticket field, so a test-mode run still shows the
                        // full ticket that would be sent. The transaction step later overwrites
                        // TicketId and Action.
                        var reportItem = new ConnectWiseSyncTicketsInfoReportDataItem
                        {
                            Type = ConnectWiseSyncTicketsInfoReportDataItemType.RiskDetection,
                            Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                            Summary = newTicket.Summary,
                            InitialDescription = newTicket.InitialDescription,
                            CompanyIdentifier = newTicket.CompanyIdentifier,
                            BoardName = newTicket.BoardName,
                            TypeName = newTicket.TypeName,
                            SubTypeName = newTicket.SubTypeName,
                            PriorityName = newTicket.PriorityName,
                            BudgetHours = newTicket.BudgetHours,
                            ContactEmailAddress = newTicket.ContactEmailAddress
                        };

                        // In test mode nothing is written to ConnectWise or the database. The
                        // report item keeps Action Create and its default TicketId.
                        if (!inputData.TestMode)
                        {
                            CreateOrUpdateRiskyTicketWithTransaction(
                                orgId,
                                connectWiseApiClient,
                                db,
                                rd.UserId,
                                newTicket,
                                RiskDetectionType.RiskDetection,
                                rd.Id,
                                reportItem,
                                connectWisePolicySettings,
                                inputData);
                        }

                        result.Add(reportItem);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Error on adding risky detection for user:'" + rd.UserPrincipalName + "'.");
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Each call runs in its own database transaction, and that transaction covers the lookups,
        /// the new or updated row and SaveChanges. Exceptions are rethrown to the caller after
        /// cleanup.
        /// </summary>
        public void CreateOrUpdateRiskyTicketWithTransaction(
            int orgId,
            ConnectWiseApiClient connectWiseApiClient,
            EnterpriseServerContext db,
            string riskDetectionAzureObjectId,
            ConnectWiseApiCreateTicketModel ticket,
            RiskDetectionType riskDetectionType,
            string riskEventId,
            ConnectWiseSyncTicketsInfoReportDataItem reportItem,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            using (var transaction = db.Database.BeginTransaction())
            {
                // Declared outside the try so the catch can tell whether CreateOrUpdateRiskyTicket
                // had already returned before the failure.
                ConnectWiseSyncTicketsInfoReportDataItem currentReportData = null;
                try 
                {
                    currentReportData = CreateOrUpdateRiskyTicket(
                        orgId,
                        connectWiseApiClient,
                        db,
                        riskDetectionAzureObjectId,
                        ticket,
                        riskDetectionType,
                        riskEventId,
                        connectWisePolicySettings);
                    reportItem.TicketId = currentReportData.TicketId;
                    reportItem.Action = currentReportData.Action;
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    // When CreateOrUpdateRiskyTicket itself throws, this variable is still null
                    // and nothing is deleted. A non-null value means a later step failed, such as
                    // Commit, and the reported ticket id is then deleted in ConnectWise.
                    if (currentReportData != null && currentReportData.TicketId > 0)
                    {
                        connectWiseApiClient.DeleteTicket(currentReportData.TicketId);
                    }
                    throw;
                }

                // A NotCreated result means the event was already in the user's last closed
                // ticket, so nothing is sent to search. Create and Update results both go on to
                // the import.
                if (reportItem.Action == ConnectWiseSyncTicketsInfoReportDataItemAction.NotCreated)
                {
                    return;
                }

                // This mapping runs after Commit, so an unmapped type throws while the database
                // row stays saved.
                var messageData = new SecurityBusMessageData
                {
                    TicketId = reportItem.TicketId.ToString(),
                    RiskyId = riskEventId,
                    RiskyType = riskDetectionType switch
                    {
                        RiskDetectionType.RiskySignIn => RiskyType.SignIn,
                        RiskDetectionType.RiskyUser => RiskyType.User,
                        RiskDetectionType.RiskDetection => RiskyType.Detection,
                        RiskDetectionType.None => throw new InvalidCastException($"Invalid risk detection type: {riskDetectionType}"),
                        _ => throw new ArgumentOutOfRangeException(nameof(riskDetectionType), riskDetectionType, null)
                    },
                    OrgItemId = orgId.ToString()
                };
                ImportSocTicketToAzureSearch(reportItem.TicketId, inputData, messageData);
            }
        }

        /// <summary>
        /// Returns TicketId and Action for the caller's report. SaveChanges runs only on the create
        /// and update paths, because the NotCreated path returns before it.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportDataItem CreateOrUpdateRiskyTicket(
            int orgId,
            ConnectWiseApiClient connectWiseApiClient,
            EnterpriseServerContext db,
            string riskDetectionAzureObjectId,
            ConnectWiseApiCreateTicketModel ticket,
            RiskDetectionType riskDetectionType,
            string riskEventId,
            ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            var result = new ConnectWiseSyncTicketsInfoReportDataItem();
            // Signed-in and risky-user events get a type prefix, and plain detections use the raw
            // id. Example: RiskySignIn with id "abc" gives "RiskySignIn:abc", while RiskDetection
            // "abc" stays "abc". The raw id matches the "Risk Detection Id: abc" line that
            // BuildRiskDetectionInitialDescription writes.
            var eventIdForTicket = riskDetectionType switch
            {
                RiskDetectionType.RiskySignIn => "RiskySignIn:" + riskEventId,
                RiskDetectionType.RiskyUser => "RiskyUser:" + riskEventId,
                _ => riskEventId
            };
            // Open rows are looked up by Azure object id alone, with no org or type filter. Any
            // open row for the user therefore sends the event to UpdateExitenTicket.
            if (!db.ConnectWiseRiskDetectionTickets.Any(t => t.AzureObjectId == riskDetectionAzureObjectId && !t.Closed))
            {
                // Only the most recently created closed row is checked. Its ConnectWise
                // description is fetched, and a null description counts as empty.
                var closedExistingTicket = db.ConnectWiseRiskDetectionTickets
                    .Where(t => t.AzureObjectId == riskDetectionAzureObjectId && t.Closed)
                    .OrderByDescending(t => t.CreatedDate)
                    .FirstOrDefault();
                if (closedExistingTicket != null)
                {
                    var closedTicketInitialDescription = connectWiseApiClient.GetTicketInitialDescription(closedExistingTicket.TicketId) ?? string.Empty;
                    // Example: if the last closed ticket's description already holds "Risk
                    // Detection Id: abc" and the event is "abc", no new ticket is opened. A closed
                    // event is therefore not reopened as a new ticket on later runs.
                    if (closedTicketInitialDescription.Contains(eventIdForTicket))
                    {
                        _taskManager.Write($"Last closed ticket id:'{closedExistingTicket.TicketId}' for user id:'{riskDetectionAzureObjectId}' " +
                            $"contains event id:'{eventIdForTicket}'. New ticket will not be created.");

                        result.TicketId = closedExistingTicket.TicketId;
                        result.Action = ConnectWiseSyncTicketsInfoReportDataItemAction.NotCreated;

                        return result;
                    }
                }
                // Reached when the user has no rows at all, or when the last closed ticket does
                // not mention this event.
                CreateNewTicket(orgId, connectWiseApiClient, db, riskDetectionAzureObjectId, ticket, result);
            }
            else
            {
                UpdateExitenTicket(
                    connectWiseApiClient, 
                    db, 
                    riskDetectionAzureObjectId, 
                    ticket, 
                    connectWisePolicySettings, 
                    result,
                    eventIdForTicket);
            }
            db.SaveChanges();
            return result;
        }

        /// <summary>
        /// The caller takes this path only after Any found an open row for the user in the same
        /// context. The method updates the ConnectWise description and priority, and changes the
        /// tracked entity that the caller's SaveChanges writes.
        /// </summary>
        private static void UpdateExitenTicket(
            ConnectWiseApiClient connectWiseApiClient,
            EnterpriseServerContext db,
            string riskDetectionAzureObjectId,
            ConnectWiseApiCreateTicketModel ticket,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseSyncTicketsInfoReportDataItem result,
            string eventIdForTicket)
        {
            var existingTicket = db.ConnectWiseRiskDetectionTickets.FirstOrDefault(t => t.AzureObjectId == riskDetectionAzureObjectId && !t.Closed);
            var existingTicketInitialDescription = connectWiseApiClient.GetTicketInitialDescription(existingTicket.TicketId) ?? string.Empty;
            result.TicketId = existingTicket.TicketId;
            result.Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Update;

            // A detection is appended only once per ticket. An empty event id always appends,
            // because Contains cannot be used as a guard then. The priority below is still
            // recomputed when nothing is appended.
            if (string.IsNullOrEmpty(eventIdForTicket) || !existingTicketInitialDescription.Contains(eventIdForTicket))
            {
                existingTicketInitialDescription = existingTicketInitialDescription + "\n" + ticket.InitialDescription;
                connectWiseApiClient.UpdateTicketInitialDescription(existingTicket.TicketId, existingTicketInitialDescription);
            }

            // Recomputes the priority from every "Risk Level: <word> " entry in the accumulated
            // description, so the ticket keeps the highest level ever appended. Example: entries
            // "low", "high", "medium" give high. Words that don't parse count as none, as does a
            // description with no entry at all, and the trailing \s means an entry at the very end
            // without a following whitespace is not matched.
            var maxExistingRiskLevel = Regex.Matches(existingTicketInitialDescription, "Risk Level:\\s\\w+\\s")
                .Select(x => x.Value.Trim().Split(':')[1].Trim())
                .Select(s => Enum.TryParse(s, out RiskyUserRiskLevelEnum value) ? value : RiskyUserRiskLevelEnum.None)
                .DefaultIfEmpty(RiskyUserRiskLevelEnum.None)
                .Max();

            // The recomputed priority is sent to ConnectWise through UpdateTicketPriorityIfNeed
            // and also stored on the row. The stored value follows the highest level found in the
            // description, not the level of the new detection.
            var updatedTicketPriority = GetTicketPriorityName(connectWisePolicySettings, maxExistingRiskLevel);
            connectWiseApiClient.UpdateTicketPriorityIfNeed(existingTicket.TicketId, updatedTicketPriority);
            existingTicket.UserIsRisky = true;
            existingTicket.TicketPriority = updatedTicketPriority;
        }

        /// <summary>
        /// The ConnectWise ticket is created before the row is added. If saving or committing fails
        /// afterwards, the wrapper's catch deletes this ticket id.
        /// </summary>
        private void CreateNewTicket(
            int orgId,
            ConnectWiseApiClient connectWiseApiClient,
            EnterpriseServerContext db,
            string riskDetectionAzureObjectId,
            ConnectWiseApiCreateTicketModel ticket,
            ConnectWiseSyncTicketsInfoReportDataItem result)
        {
            var ticketId = connectWiseApiClient.CreateTicket(ticket);
            result.TicketId = ticketId;
            result.Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create;
            // ItemId holds the organization id. The row starts open with UserIsRisky set, and is
            // only persisted by SaveChanges in CreateOrUpdateRiskyTicket.
            var entity = new ConnectWiseRiskDetectionTicketsEntity
            {
                ItemId = orgId,
                TicketId = ticketId,
                AzureObjectId = riskDetectionAzureObjectId,
                UserIsRisky = true,
                Closed = false,
                CreatedDate = _clock.GetCurrentInstant().ToDateTimeOffset(),
                TicketPriority = ticket.PriorityName
            };
            db.ConnectWiseRiskDetectionTickets.Add(entity);
        }

        /// <summary>
        /// Links an existing ConnectWise ticket to a user without creating a ticket. It returns
        /// false, and changes nothing, when the user already has an open row in any organization.
        /// It uses its own context and saves at once, with no explicit transaction.
        /// </summary>
        public bool AddRiskyUserForExistingTicket(int orgId, string azureObjectId, int existingTicketId, string priorityName) 
        {
            using (var db = _dbContextFactory.Create()) 
            {
                if (db.ConnectWiseRiskDetectionTickets.Any(t => t.AzureObjectId == azureObjectId && !t.Closed))
                {
                    return false;
                }

                var entity = new ConnectWiseRiskDetectionTicketsEntity
                {
                    ItemId = orgId,
                    TicketId = existingTicketId,
                    AzureObjectId = azureObjectId,
                    UserIsRisky = true,
                    Closed = false,
                    CreatedDate = _clock.GetCurrentInstant().ToDateTimeOffset(),
                    TicketPriority = priorityName
                };

                db.ConnectWiseRiskDetectionTickets.Add(entity);
                db.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Makes one GetTicket call for each open row, across all organizations in the table.
        /// Closed rows also get UserIsRisky cleared, and all changes are saved together at the end.
        /// </summary>
        private void CloseCompletedRiskDetectionsTickets(
            bool testMode,
            EnterpriseServerContext db,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            if (!testMode)
            {
                foreach (var entity in db.ConnectWiseRiskDetectionTickets.Where(t => t.Closed == false).ToList())
                {
                    var ticket = connectWiseApiClient.GetTicket(entity.TicketId);
                    if (IsRiskDetectionTicketClosed(ticket, connectWisePolicySettings))
                    {
                        entity.Closed = true;
                        entity.UserIsRisky = false;
                    }
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Order of checks: a missing ticket counts as open, the API's IsClosed flag wins, and a
        /// blank status counts as open. Otherwise the status name is compared with EqualsCI against
        /// the configured close status and against a comma-separated list of statuses.
        /// </summary>
        internal static bool IsRiskDetectionTicketClosed(
            ConnectWiseApiTicket ticket,
            ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            if (ticket == null)
            {
                return false;
            }

            if (ticket.IsClosed)
            {
                return true;
            }

            var statusName = ticket.Status?.Name;
            if (string.IsNullOrWhiteSpace(statusName))
            {
                return false;
            }

            // Example: with a list of "Completed, Resolved" and status "Resolved", the trimmed
            // entry matches and the method returns true. A blank list skips the second check.
            return statusName.EqualsCI(connectWisePolicySettings.TicketRiskDetectionCloseStatusName)
                || (!string.IsNullOrWhiteSpace(connectWisePolicySettings.ConnectWiseClosedTicketStatuses)
                    && connectWisePolicySettings.ConnectWiseClosedTicketStatuses
                        .Split(',')
                        .Any(x => x.Trim().EqualsCI(statusName)));
        }

        /// <summary>
        /// A null detection gives an empty summary.
        /// </summary>
        private static string BuildRiskDetectionSummary(RiskDetection riskDetection)
        {
            if (riskDetection == null)
            {
                return string.Empty;
            }

            return "Risky User Detection - " + riskDetection.UserPrincipalName;
        }

        /// <summary>
        /// The field order and labels carry meaning. UpdateExitenTicket matches the "Risk Level:
        /// &lt;word&gt;" line with a regex that needs whitespace after the word, and AppendLine's
        /// line break supplies it. CreateOrUpdateRiskyTicket looks for the raw event id in the
        /// "Risk Detection Id:" line.
        /// </summary>
        private string BuildRiskDetectionInitialDescription(RiskDetection riskDetection)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Risk Detection Id: {riskDetection.Id}");
            sb.AppendLine($"Risk Event Type: {RiskyUsersAndSignInsHelper.FormatRiskDetectionRiskEventTypeEnum(riskDetection.RiskEventType)}");
            sb.AppendLine($"Risk Detail: {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskDetailEnum(riskDetection.RiskDetail)}");
            sb.AppendLine($"Risk State: {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskStateEnum(riskDetection.RiskState)}");
            sb.AppendLine($"Risk Level: {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskLevelEnum(riskDetection.RiskLevel)}");
            sb.AppendLine($"User Display Name: {riskDetection.UserDisplayName ?? string.Empty}");
            sb.AppendLine($"User Principal Name: {riskDetection.UserPrincipalName ?? string.Empty}");
            sb.AppendLine($"User ID: {riskDetection.UserId ?? string.Empty}");
            // "G" uses the current culture's general date and time format, and a null timestamp
            // leaves the value empty.
            sb.AppendLine($"Risk Last Updated: {riskDetection.LastUpdatedDateTime?.ToString("G")}");
            return sb.ToString();
        }

        /// <summary>
        /// A missing risk level, or one with no enum value, falls back to the configured medium
        /// incident priority and logs a warning with the raw value. Any other level is mapped by
        /// GetTicketPriorityName.
        /// </summary>
        private string GetTicketRiskDetectionPriorityName(
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            RiskDetection riskDetection)
        {
            if (riskDetection.RiskLevel == null || !riskDetection.RiskLevel.EnumValue.HasValue)
            {
                _taskManager.WriteWarning("Risk Detection Risk Level is empty or not expected enum value. Medium Priority will be used by default. RiskDetectionId: '" + riskDetection.Id + "'. Severity:'" + (riskDetection.RiskLevel == null ? string.Empty : riskDetection.RiskLevel.Value) + "'.");
                return connectWisePolicySettings.TicketIncidentPriorityMedium;
            }

            RiskyUserRiskLevelEnum? orchestratorRiskLevel = riskDetection.RiskLevel.EnumValue;
            return GetTicketPriorityName(connectWisePolicySettings, orchestratorRiskLevel);
        }
    }
}
