/*
 * Carries Microsoft Defender incidents and Defender security recommendations between Microsoft and
 * ConnectWise for the sync task. RunAutoCloseIncidents walks the stored incident-to-ticket links
 * and fetches each ticket. Once a ticket's board status counts as closed, it sets the Defender
 * incident to Resolved, comments on it, notes the ticket, marks the link closed and returns report
 * rows for those closures. A per-run dictionary shared with IsOrganizationO365ReadOnly limits the
 * tenant permission lookup to one call per organization.
 * RunSecurityRecommendationsSyncForOrganization sorts active recommendations into severity groups
 * using policy thresholds, hands each enabled group to
 * RunSecurityRecommendationsSyncAddingToConnectWise and merges the returned items. Two helpers
 * build ticket content: a formatted evidence listing and a severity-to-priority-name mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using ConnectWiseApiSettingsHelper = TalleRex.EnterpriseServer.Base.Common.ConnectWiseSettingsHelper;
using ConnectWiseApiTicket = TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiTicket;
using ConnectWiseIncident = TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseIncident;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Private Members

        /// <summary>
        /// Builds a plain-text evidence listing covering every alert of a Defender incident. It
        /// returns null when the incident has no alerts or when formatting throws, so callers must
        /// handle a null result. Each alert gets a blank line, a dashed separator, its title and
        /// its description. These are followed by either "Evidences: None" or numbered evidence
        /// blocks.
        /// </summary>
        private string BuildIncidentAlertEntitiesDescription(MicrosoftDefenderIncident incident)
        {
            try
            {
                // Null and empty alert lists are treated alike and give null, not an empty string.
                if (incident.Alerts == null || !incident.Alerts.Any())
                {
                    return null;
                }

                var sb = new StringBuilder();

                foreach (MicrosoftDefenderIncidentAlert alert in incident.Alerts)
                {
                    sb.AppendLine(string.Empty);
                    sb.AppendLine("------------------------------------------------------------------------------------------------------------------------");
                    sb.AppendLine($"Alert Name: {alert.Title}");
                    // Newlines are deleted outright, not replaced by a space, so "a\nb" becomes
                    // "ab". The double-space replace runs once, so four spaces shrink to two, not
                    // one. A null description prints as an empty value after the label.
                    sb.AppendLine($"Alert Description: {alert.Description?.Replace("\n", "")?.Replace("  ", " ")}");

                    // An alert without entities still gets its header lines; continue skips only
                    // its evidence section.
                    if (alert.Entities == null || !alert.Entities.Any())
                    {
                        sb.AppendLine($"Evidences: None");
                        continue;
                    }

                    sb.AppendLine($"Evidences:");

                    // Numbering restarts at 1 for each alert, so two alerts with two entities each
                    // both print Evidence 1 and Evidence 2.
                    int evidenceNumber = 1;
                    foreach (MicrosoftDefenderIncidentAlertEntity entity in alert.Entities)
                    {
                        sb.AppendLine(string.Empty);
                        sb.AppendLine($"Evidence {evidenceNumber++}:");

                        // Maps each display label to the entity's value as text. Nullable numbers
                        // and times become null when absent, so the filter below drops them. Times
                        // use the "G" format, which follows the current culture. Showing another
                        // entity field means adding a row here.
                        var entityProperties = new Dictionary<string, string>()
                        {
                            { "Entity Type",                        entity.EntityType },
                            { "Evidence Creation Time",             entity.EvidenceCreationTime.HasValue            ? entity.EvidenceCreationTime.Value.ToString("G")   : null },
                            { "Verdict",                            entity.Verdict },
                            { "Remediation Status",                 entity.RemediationStatus },
                            { "Remediation Status Details",         entity.RemediationStatusDetails },
                            { "Sha1",                               entity.Sha1 },
                            { "Sha256",                             entity.Sha256 },
                            { "File Name",                          entity.FileName },
                            { "File Path",                          entity.FilePath },
                            { "ProcessId",                          entity.ProcessId.HasValue                       ? entity.ProcessId.Value.ToString()                 : null },
                            { "Process Command Line",               entity.ProcessCommandLine },
                            { "Process Creation Time",              entity.ProcessCreationTime.HasValue             ? entity.ProcessCreationTime.Value.ToString("G")    : null },
                            { "Parent Process Id",                  entity.ParentProcessId.HasValue                 ? entity.ParentProcessId.Value.ToString()           : null },
                            { "Parent Process Creation Time",       entity.ParentProcessCreationTime.HasValue       ? entity.ParentProcessCreationTime.Value.ToString("G")  : null },
                            { "Parent Process File Name",           entity.ParentProcessFileName },
                            { "Parent Process File Path",           entity.ParentProcessFilePath },
                            { "Ip Address",                         entity.IpAddress },
                            { "Url",                                entity.Url },
                            { "Account Name",                       entity.AccountName },
                            { "Domain Name",                        entity.DomainName },
                            { "User Sid",                           entity.UserSid },
                            { "Aad User Id",                        entity.AadUserId },
                            { "User Principal Name",                entity.UserPrincipalName },
                            { "Mailbox Display Name",               entity.MailboxDisplayName },
                            { "Mailbox Address",                    entity.MailboxAddress },
                            { "Cluster By",                         entity.ClusterBy },
                            { "Cluster By Value",                   entity.ClusterByValue },
                            { "Email Count",                        entity.EmailCount.HasValue                      ? entity.EmailCount.Value.ToString()                : null },
                            { "Sender",                             entity.Sender },
                            { "Recipient",                          entity.Recipient },
                            { "Subject",                            entity.Subject },
                            { "Internet Message Id",                entity.InternetMessageId },
                            { "Delivery Action",                    entity.DeliveryAction },
                            { "Security Group Id",                  entity.SecurityGroupId },
                            { "Security Group Name",                entity.SecurityGroupName },
                            { "Registry Hive",                      entity.RegistryHive },
                            { "Registry Key",                       entity.RegistryKey },
                            { "Registry Value Type",                entity.RegistryValueType },
                            { "Registry Value",                     entity.RegistryValue },
                            { "Detection Status",                   entity.DetectionStatus },
                            { "Device Id",                          entity.DeviceId },
                            { "Application Id",                     entity.ApplicationId },
                            { "Application Object Id",              entity.ApplicationObjectId },
                            { "Application Name",                   entity.ApplicationName },
                            { "Risk",                               entity.Risk },
                            { "Publisher",                          entity.Publisher },
                        };

                        foreach (KeyValuePair<string, string> property in entityProperties)
                        {
                            // Null, empty and whitespace-only values are skipped, so an entity
                            // with only EntityType set prints one indented property line under its
                            // Evidence header.
                            if (string.IsNullOrWhiteSpace(property.Value)) continue;
                            sb.AppendLine($"   {property.Key}: {property.Value}");
                        }
                    }
                }

                return sb.ToString();
            }
            catch (Exception exc)
            {
                // Any failure is logged with the incident id, and the method falls through to
                // return null instead of a partial text.
                _taskManager.WriteError(exc, $"Error on building alert entities desciprtion for microsoft incident with id:{incident.IncidentId}.");
            }

            return null;
        }

        /// <summary>
        /// Maps a Microsoft defender incident severity onto the corresponding ConnectWise ticket priority name.
        /// </summary>
        private string GetTicketIncidentPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings, MicrosoftDefenderIncident incident)
        {
            // A missing severity, or one that did not parse to a known enum member, falls back to
            // the Medium priority name, and the raw severity text is logged.
            if (incident.Severity?.EnumValue == null)
            {
                _taskManager.WriteWarning("Incident Severity is empty or not expected enum value. " +
                    $"Medium Priority will be used by default. IncidentId: '{incident.IncidentId}'. " +
                    $"Severity:'{(incident.Severity == null ? string.Empty : incident.Severity.Value)}'.");

                return connectWisePolicySettings.TicketIncidentPriorityMedium;
            }

            // High and any enum member not listed share the default branch, so they all map to the
            // High priority name.
            switch (incident.Severity.EnumValue)
            {
                case MicrosoftDefenderIncidentSeverityEnum.Informational:
                    return connectWisePolicySettings.TicketIncidentPriorityInformational;

                case MicrosoftDefenderIncidentSeverityEnum.Low:
                    return connectWisePolicySettings.TicketIncidentPriorityLow;

                case MicrosoftDefenderIncidentSeverityEnum.Medium:
                    return connectWisePolicySettings.TicketIncidentPriorityMedium;

                case MicrosoftDefenderIncidentSeverityEnum.High:
                default:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
            }
        }

        #endregion

        #region Auto-Close Incidents

        /// <summary>
        /// Checks each stored incident-to-ticket link and, when its ticket is closed in
        /// ConnectWise, resolves the matching Defender incident. It returns one report row per
        /// incident that reaches the write-back step, and an empty sequence when auto-close is off
        /// in the policy or no incidents are given. With testMode true, nothing is written on
        /// either side and the link stays open, yet a report row is still produced. The same
        /// incident is therefore reported again on the next test run.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunAutoCloseIncidents(
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            IEnumerable<ConnectWiseIncident> connectWiseIncidents,
            bool testMode)
        {
            _taskManager.Write($"Auto-Close Incidents Enabled: {connectWisePolicySettings.TicketIncidentAutoCloseEnabled}");

            if (!connectWisePolicySettings.TicketIncidentAutoCloseEnabled)
            {
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            _taskManager.Write($"Number of incidents for auto-closing checking: {(connectWiseIncidents != null ? connectWiseIncidents.Count() : 0)}.");

            if (connectWiseIncidents == null || !connectWiseIncidents.Any())
            {
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var autoClosedTickets = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            // Tenant read-only state is resolved at most once per tenant per run
            // instead of once per incident.
            var tenantO365ReadOnlyCache = new Dictionary<int, bool>();

            _taskManager.Write("Start auto-closing incidents.");

            // The outer try catches failures outside the per-incident handler, such as enumerating
            // the incoming sequence. The finally always logs the end marker.
            try
            {
                foreach (ConnectWiseIncident connectWiseIncident in connectWiseIncidents)
                {
                    // Per-incident try: an error on one incident is logged and the loop moves on.
                    // That incident gets no report row, and its link stays open for the next run.
                    try
                    {
                        // Null means the ticket was missing or forbidden; the helper has already
                        // marked the link closed.
                        ConnectWiseApiTicket ticket = RunAutoCloseIncidentsGetTicket(connectWiseApiClient, connectWiseIncident);

                        if (ticket == null)
                        {
                            continue;
                        }

                        // Whether the ticket is closed comes from the board's definition of the
                        // ticket's current status id, not from the status name. A ticket that is
                        // still open is left untouched and checked again on a later run.
                        if (!connectWiseApiClient.GetBoardStatus(ticket.Status.Id, ticket.Board.Id).ClosedStatus)
                        {
                            _taskManager.Write($"Ticket '{connectWiseIncident.TicketId}' is not closed yet. Current Status:'{ticket.Status.Name}'.");
                            continue;
                        }

                        // A fixed three-second pause for every closed ticket before the Defender
                        // lookup; ten closed tickets add at least thirty seconds to the run.
                        Thread.Sleep(3000);

                        _taskManager.Write($"Checking Microsoft Defender incident id: '{connectWiseIncident.MicrosoftDefenderIncidentId}' for auto-close status.");

                        MicrosoftDefenderIncident microsoftDefenderIncident = GetMicrosoftDefenderIncidentOrNull(connectWiseIncident.ItemId, connectWiseIncident.MicrosoftDefenderIncidentId);

                        // Already resolved on the Microsoft side: only the local link is marked
                        // closed. No status write, comment, ticket note or report row follows.
                        if (microsoftDefenderIncident != null && microsoftDefenderIncident.Status?.EnumValue == MicrosoftDefenderIncidentStatusEnum.Resolved)
                        {
                            _taskManager.Write($"Microsoft Defender incident id: '{connectWiseIncident.MicrosoftDefenderIncidentId}' is already resolved (Status: '{microsoftDefenderIncident.Status?.EnumValue}').");

                            connectWiseIncident.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseIncident(connectWiseIncident);

                            continue;
                        }

                        // A missing incident is handled the same way, so its link is not checked
                        // again.
                        if (microsoftDefenderIncident == null)
                        {
                            _taskManager.Write($"Microsoft Defender incident id: '{connectWiseIncident.MicrosoftDefenderIncidentId}' not found.");

                            connectWiseIncident.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseIncident(connectWiseIncident);

                            continue;
                        }

                        // Read-only tenants cannot write the incident status back to
                        // Microsoft. Mark the incident as ticket-closed as usual and
                        // only skip the Microsoft-side write-back and its report entry.
                        if (IsOrganizationO365ReadOnly(connectWiseIncident.ItemId, tenantO365ReadOnlyCache))
                        {
                            _taskManager.Write($"Skipping Microsoft Defender auto-close for incident '{connectWiseIncident.MicrosoftDefenderIncidentId}': organization {connectWiseIncident.ItemId} has a read-only Microsoft 365 integration (no Incident.ReadWrite.All).");

                            connectWiseIncident.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseIncident(connectWiseIncident);

                            continue;
                        }

                        // Order matters: the status change comes first, then the Microsoft
                        // comment, then the ConnectWise note, and the link is marked closed only
                        // after all three. If the status update or the ticket note throws, the
                        // link stays open and the incident is retried next run. A failing comment
                        // is swallowed by its helper and does not stop the remaining steps.
                        if (!testMode)
                        {
                            _microsoftOnlineServicesController.Value.UpdateMicrosoftDefenderIncidentStatus(connectWiseIncident.ItemId, connectWiseIncident.MicrosoftDefenderIncidentId, MicrosoftDefenderIncidentStatusEnum.Resolved);
                            AddCommentToMicrosoftIncident_TicketAutoClosed(connectWiseIncident);

                            connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel()
                            {
                                TicketId          = connectWiseIncident.TicketId,
                                Text              = InfoMessage_MicrosoftIncidentAutoClosed,
                                MarkAsDiscussion  = true
                            });

                            connectWiseIncident.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseIncident(connectWiseIncident);
                        }

                        // The row describes the ConnectWise ticket as fetched above. In test mode
                        // it lists the incidents that passed every check but were not written
                        // back.
                        autoClosedTickets.Add(new ConnectWiseSyncTicketsInfoReportDataItem()
                        {
                            Type                            = ConnectWiseSyncTicketsInfoReportDataItemType.Incident,
                            Action                          = ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose,
                            TicketId                        = ticket.Id,
                            Summary                         = ticket.Summary,
                            InitialDescription              = ticket.InitialDescription,
                            CompanyIdentifier               = ticket.CompanyIdentifier,
                            BoardName                       = ticket.Board?.Name,
                            TypeName                        = ticket.Type?.Name,
                            SubTypeName                     = ticket.SubType?.Name,
                            PriorityName                    = ticket.PriorityName,
                            BudgetHours                     = ticket.BudgetHours,
                            ContactEmailAddress             = ticket.ContactEmailAddress
                        });
                    }
                    catch (Exception exc)
                    {
                        _taskManager.WriteError(exc, $"Error on auto-close microsoft incident with id:'{connectWiseIncident.MicrosoftDefenderIncidentId}'.");
                    }
                }
            }
            catch (Exception exc)
            {
                _taskManager.WriteError(exc, "Error on Auto-Close Incidents process.");
            }
            finally
            {
                _taskManager.Write("End of auto-closing incidents.");
            }

            // Holds only rows added before any failure. Incidents that were skipped, failed, or
            // whose tickets are not closed yet do not appear.
            return autoClosedTickets;
        }

        /// <summary>
        /// Reports whether the organization's Microsoft 365 app permissions are read-only, memoized
        /// in the caller's per-run dictionary. Missing settings count as not read-only. A false
        /// result is cached too, so three incidents from item 7 cause one settings lookup whatever
        /// the answer.
        /// </summary>
        private bool IsOrganizationO365ReadOnly(int itemId, IDictionary<int, bool> cache)
        {
            if (cache.TryGetValue(itemId, out bool isReadOnly))
            {
                return isReadOnly;
            }

            isReadOnly = _organizationController.Value.GetOrganizationO365Settings(itemId)?.AppPermissionsReadOnly ?? false;

            cache[itemId] = isReadOnly;

            return isReadOnly;
        }

        /// <summary>
        /// Fetches the live ticket behind a link. A 404 or 403 from ConnectWise marks the link
        /// closed and returns null, so a deleted or inaccessible ticket stops being checked. Any
        /// other API error is rethrown to the per-incident handler in RunAutoCloseIncidents.
        /// </summary>
        private ConnectWiseApiTicket RunAutoCloseIncidentsGetTicket(ConnectWiseApiClient connectWiseApiClient, ConnectWiseIncident connectWiseIncident)
        {
            try
            {
                return connectWiseApiClient.GetTicket(connectWiseIncident.TicketId);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 404 || exc.StatusCode == 403)
                {
                    _taskManager.WriteWarning($"Ticket with id:'{connectWiseIncident.TicketId}' is doesn't exist anymore or access is forbidden. " +
                        $"The new ticket will be raised on next run of scheduler for incident: '{connectWiseIncident.MicrosoftDefenderIncidentId}' if it will be still open." +
                        $"ConnectWise Exception:{ParseConnectWiseApiException(exc)}");

                    // The link is saved as closed before returning, so later runs do not retry the
                    // same unreachable ticket.
                    connectWiseIncident.IsTicketClosed = true;
                    _connectWiseController.Value.UpdateConnectWiseIncident(connectWiseIncident);

                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Posts the auto-close message as a comment on the Defender incident. Failures are only
        /// logged, so a comment error never blocks the ticket note and link update that follow in
        /// RunAutoCloseIncidents.
        /// </summary>
        private void AddCommentToMicrosoftIncident_TicketAutoClosed(ConnectWiseIncident connectWiseIncident)
        {
            try
            {
                _microsoftOnlineServicesController.Value.AddMicrosoftDefenderIncidentComment(connectWiseIncident.ItemId, connectWiseIncident.MicrosoftDefenderIncidentId, InfoMessage_MicrosoftIncidentAutoClosed);
            }
            catch (Exception exc)
            {
                _taskManager.WriteError(exc, $"Error on adding comment 'Ticket Autoclosed' to microsoft incident with id:{connectWiseIncident.MicrosoftDefenderIncidentId}.");
            }
        }

        #endregion

        #region Security Recommendations Sync

        /// <summary>
        /// Creates ConnectWise tickets for one organization's active Defender security
        /// recommendations, grouped by severity. The returned report is empty when the service
        /// returns null or no recommendations, or when every severity is disabled or has no
        /// threshold.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunSecurityRecommendationsSyncForOrganization(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            OrganizationServiceLevel orgServiceLevel,
            SecurityCompliancePolicySettingsModel securityCompliancePolicySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start security recommendations sync for organization id:{orgId}.");

            var report = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                // Only Active recommendations are requested. A null result ends the sync with an
                // empty report before any count is logged.
                List<WindowsDefenderRecommendation> recommendations = _microsoftOnlineServicesController.Value.GetWindowsDefenderRecommendations(orgId, status: WindowsDefenderRecommendationStatusEnum.Active);

                if (recommendations == null)
                {
                    return report;
                }

                _taskManager.Write($"Active Security Recommendations Count: {recommendations.Count}.");

                if (!recommendations.Any())
                {
                    return report;
                }

                // Passes the policy's three thresholds so each built item carries an EMS severity;
                // the groups below select on that severity, not on the raw recommendation.
                List<EMSSecurityRecommendation> emsComplianceReportSecurityRecommendations = _microsoftOnlineServicesController.Value.BuildEMSSecurityRecommendations(recommendations, new EMSSecurityRecommendationsSeverityThresholds()
                {
                    High    = securityCompliancePolicySettings.RecommendationsSeverityHighThreshold,
                    Medium  = securityCompliancePolicySettings.RecommendationsSeverityMediumThreshold,
                    Low     = securityCompliancePolicySettings.RecommendationsSeverityLowThreshold
                });

                // The tenant GUID is formatted with "D", the 36-character hyphenated form, and
                // passed to each severity group.
                string organizationO365TenantId = _organizationController.Value.GetOrganizationO365Settings(orgId).TenantId.Value.ToString("D");

                // Each severity group runs only if auto-ticketing for it is not disabled for this
                // organization's settings and service level, and the policy sets a threshold for
                // it. The three blocks are otherwise identical and run High, then Medium, then
                // Low.
                if (!ConnectWiseApiSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled(organizationAzureSecuritySettings, orgServiceLevel))
                {
                    if (securityCompliancePolicySettings.RecommendationsSeverityHighThreshold.HasValue)
                    {
                        List<EMSSecurityRecommendation> highSecurityRecommendations = emsComplianceReportSecurityRecommendations.Where(x => x.Severity == EMSSecurityRecommendationSeverityEnum.High).ToList();
                        _taskManager.Write($"High Security Recommendations that Exceeded Threshold Count: {highSecurityRecommendations.Count}.");

                        if (highSecurityRecommendations.Any())
                        {
                            _taskManager.Write("Start sync of High Security Recommendations.");
                            // Items are appended, so the report keeps the groups in that order.
                            report.Items.AddRange(RunSecurityRecommendationsSyncAddingToConnectWise(orgId, customerConnectWiseCompanyId, connectWiseApiClient, connectWisePolicySettings, highSecurityRecommendations, organizationAzureSecuritySettings, organizationO365TenantId, inputData));
                        }
                    }
                }

                if (!ConnectWiseApiSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled(organizationAzureSecuritySettings, orgServiceLevel))
                {
                    if (securityCompliancePolicySettings.RecommendationsSeverityMediumThreshold.HasValue)
                    {
                        List<EMSSecurityRecommendation> mediumSecurityRecommendations = emsComplianceReportSecurityRecommendations.Where(x => x.Severity == EMSSecurityRecommendationSeverityEnum.Medium).ToList();
                        _taskManager.Write($"Medium Security Recommendations that Exceeded Threshold Count: {mediumSecurityRecommendations.Count}.");

                        if (mediumSecurityRecommendations.Any())
                        {
                            _taskManager.Write("Start sync of Medium Security Recommendations.");
                            report.Items.AddRange(RunSecurityRecommendationsSyncAddingToConnectWise(orgId, customerConnectWiseCompanyId, connectWiseApiClient, connectWisePolicySettings, mediumSecurityRecommendations, organizationAzureSecuritySettings, organizationO365TenantId, inputData));
                        }
                    }
                }

                if (!ConnectWiseApiSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled(organizationAzureSecuritySettings, orgServiceLevel))
                {
                    if (securityCompliancePolicySettings.RecommendationsSeverityLowThreshold.HasValue)
                    {
                        List<EMSSecurityRecommendation> lowSecurityRecommendations = emsComplianceReportSecurityRecommendations.Where(x => x.Severity == EMSSecurityRecommendationSeverityEnum.Low).ToList();
                        _taskManager.Write($"Low Security Recommendations that Exceeded Threshold Count: {lowSecurityRecommendations.Count}.");

                        if (lowSecurityRecommendations.Any())
                        {
                            _taskManager.Write("Start sync of Low Security Recommendations.");
                            report.Items.AddRange(RunSecurityRecommendationsSyncAddingToConnectWise(orgId, customerConnectWiseCompanyId, connectWiseApiClient, connectWisePolicySettings, lowSecurityRecommendations, organizationAzureSecuritySettings, organizationO365TenantId, inputData));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The match is case-insensitive and covers the whole exception text, including
                // inner exceptions and the stack trace; a hit is logged as a warning instead of an
                // error. Either way, items from groups that finished before the failure stay in
                // the returned report.
                if (exc.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Security recommendations sync not authorized (tenant may lack required license). Organization id:{orgId}.");
                }
                else
                {
                    _taskManager.WriteError(exc, $"Error on sync security recommendations for organization id:{orgId}.");
                }
            }
            finally
            {
                _taskManager.Write($"End security recommendations sync for organization id:{orgId}.");
            }

            return report;
        }
        #endregion
    }
}
