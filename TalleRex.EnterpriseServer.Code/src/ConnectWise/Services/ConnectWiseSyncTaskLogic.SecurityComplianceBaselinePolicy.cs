/*
 * Syncs an organization's security compliance baseline policy setting states with ConnectWise
 * tickets. A ticket is opened when a setting does not match and no tracked ticket exists, and
 * tracked tickets are auto-closed once the setting matches again.
 * RunSecurityComplianceBaselinePolicySyncForOrganization loops over the settings and sends each
 * one either to the add path or to RunSecurityComplianceBaselinePolicySyncForMatchSetting. That
 * method closes open tickets, or records a ticket created already closed after a recent resolve.
 * Creating and closing both act through the passed ConnectWiseApiClient and then store a tracking
 * record whose IsTicketClosed flag and UpdatedDate later runs filter on. In test mode the report
 * items are still built, but no ticket is created or moved to the close status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Returns one report item per ticket created or auto-closed for the organization; returns
        /// an empty report when the organization has no setting states.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunSecurityComplianceBaselinePolicySyncForOrganization(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            OrganizationServiceLevel orgServiceLevel,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start security compliance baseline policy sync for organization id:{orgId}.");

            // Created before the try, so if an exception stops the loop the caller still gets the
            // items gathered for the earlier settings.
            var result = new ConnectWiseSyncTicketsInfoReportData();
            try
            {
                // Both flags are computed once per organization. A setting they disable is skipped
                // completely in the loop, so it neither gets new tickets nor has its tracked
                // tickets auto-closed.
                var isBaselineUserConsentSettingsDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForBaselineUserConsentSettingsDisabled(organizationAzureSecuritySettings, orgServiceLevel);
                _taskManager.Write($"ConnectWise Auto Ticket Creation For Baseline User Consent Settings Disabled: {isBaselineUserConsentSettingsDisabled}");

                var isBaselineStandardProtectionDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForBaselineStandardProtectionDisabled(organizationAzureSecuritySettings, orgServiceLevel);
                _taskManager.Write($"ConnectWise Auto Ticket Creation For Baseline Standard Protection Disabled: {isBaselineStandardProtectionDisabled}");

                // An empty or null state list ends the sync here, before any ticket lookup is
                // made.
                var securityComplianceBaselinePolicySettingsState = _organizationController.Value.GetSecurityComplianceBaselinePolicySettingsState(orgId);
                if (securityComplianceBaselinePolicySettingsState == null || !securityComplianceBaselinePolicySettingsState.Any())
                {
                    _taskManager.Write("No settings to sync.");
                    return result;
                }

                // Fetched once and filtered per setting in memory below. These are the tickets the
                // match path receives as notClosedTickets.
                var connectWiseSecurityComplianceBaselinePolicyTickets =
                    _connectWiseController.Value.GetConnectWiseSecurityComplianceBaselinePolicyTickets(orgId, false, null, null);

                foreach (var securityComplianceBaselinePolicySettingState in securityComplianceBaselinePolicySettingsState)
                {
                    if (isBaselineUserConsentSettingsDisabled && securityComplianceBaselinePolicySettingState.SettingId == SecurityComplianceBaselinePolicySetting.UserConsentSettings)
                        continue;

                    if (isBaselineStandardProtectionDisabled && securityComplianceBaselinePolicySettingState.SettingId == SecurityComplianceBaselinePolicySetting.StandardProtectionEnabled)
                        continue;

                    // A setting can have several tracked tickets; all of them are passed on, so
                    // each one is closed when the setting matches.
                    var securityComplianceBaselinePolicyTickets = connectWiseSecurityComplianceBaselinePolicyTickets
                        .Where(x => x.SettingId == securityComplianceBaselinePolicySettingState.SettingId)
                        .ToList();

                    // Three cases: a non-matching setting with no tracked ticket gets a new open
                    // ticket; a non-matching setting that already has one is left alone, so
                    // repeated runs never add duplicates; a matching setting goes to the match
                    // path.
                    if (!securityComplianceBaselinePolicySettingState.IsMatch && !securityComplianceBaselinePolicyTickets.Any())
                    {
                        var addResult = RunSecurityComplianceBaselinePolicySettingSyncAddToConnectWise(
                            orgId, customerConnectWiseCompanyId,
                            connectWiseApiClient, connectWisePolicySettings,
                            securityComplianceBaselinePolicySettingState, organizationAzureSecuritySettings,
                            inputData, false);

                        // A null result means the add step logged a warning or error instead of
                        // creating a ticket, so nothing is reported.
                        if (addResult != null)
                        {
                            result.Items.Add(addResult);
                        }
                    }
                    else if (securityComplianceBaselinePolicySettingState.IsMatch)
                    {
                        result.Items.AddRange(RunSecurityComplianceBaselinePolicySyncForMatchSetting(orgId,
                            customerConnectWiseCompanyId,
                            connectWiseApiClient, connectWisePolicySettings, organizationAzureSecuritySettings,
                            securityComplianceBaselinePolicyTickets, securityComplianceBaselinePolicySettingState, inputData));
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged rather than rethrown, so one organization's failure does not stop the
                // caller from moving on.
                _taskManager.WriteError(ex, $"Error on security compliance baseline policy sync for organization id:{orgId}.");
            }
            finally
            {
                _taskManager.Write($"End security compliance baseline policy sync for organization id:{orgId}.");
            }

            return result;
        }

        /// <summary>
        /// For a setting that matches now. If tracked tickets are still open, each one is
        /// auto-closed. Otherwise, when the setting was resolved recently and nothing marks that
        /// resolve yet, a ticket created already closed records it.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunSecurityComplianceBaselinePolicySyncForMatchSetting
            (int orgId, string customerConnectWiseCompanyId,
                ConnectWiseApiClient connectWiseApiClient, ConnectWisePolicySettingsModel connectWisePolicySettings,
                OrganizationAzureSecuritySettings organizationAzureSecuritySettings, IEnumerable<ConnectWiseSecurityComplianceBaselinePolicyTicket> notClosedTickets,
                SecurityComplianceBaselinePolicySettingState settingState, ConnectWiseSyncTaskInputDataModel inputData)
        {
            var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            // Returning right after closing means a setting never gets both closes and a new
            // closed-ticket record in the same run.
            if (notClosedTickets.Any())
            {
                foreach (var notClosedTicket in notClosedTickets)
                {
                    var closeResult = RunAutoCloseSecurityComplianceBaselinePolicyTicket(orgId, connectWisePolicySettings, connectWiseApiClient, notClosedTicket, inputData.TestMode);
                    if (closeResult != null)
                    {
                        result.Add(closeResult);
                    }
                }

                return result;
            }

            // The 48-hour window uses the same local clock that stamps the tracking records'
            // CreatedDate and UpdatedDate.
            var startFor = DateTime.Now.AddHours(-48);

            // Example: resolved 10 hours ago with no ticket for this setting updated since, so a
            // closed ticket is added. If it was resolved 60 hours ago, or a ticket was updated
            // after the resolve, nothing is added. The new record's UpdatedDate is set later than
            // the resolve date, so later runs in the window skip it.
            if (settingState.LastResolveDate is not null &&
                settingState.LastResolveDate.Value > startFor &&
                !_connectWiseController.Value
                    .GetConnectWiseSecurityComplianceBaselinePolicyTickets(orgId, true, startFor, settingState.SettingId)
                    .Any(x => x.UpdatedDate > settingState.LastResolveDate))
            {
                var addResult = RunSecurityComplianceBaselinePolicySettingSyncAddToConnectWise(
                    orgId, customerConnectWiseCompanyId,
                    connectWiseApiClient, connectWisePolicySettings,
                    settingState, organizationAzureSecuritySettings,
                    inputData, true);

                if (addResult != null)
                {
                    result.Add(addResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one ticket for a setting and, outside test mode, creates it in ConnectWise,
        /// stores its tracking record and calls ImportTicketToAzureSearch. It returns null when a
        /// closed ticket is requested without an auto-close status name, or when any step throws.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportDataItem RunSecurityComplianceBaselinePolicySettingSyncAddToConnectWise(
            int orgId, string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData,
            bool createClosed)
        {
            // A ticket created closed needs a status to be created in, so a blank auto-close
            // status name stops the add before anything is built.
            if (createClosed && string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName))
            {
                _taskManager.WriteWarning("Security Compliance Baseline Policy Ticket \"Auto-Close Status Name\" is empty at ConnectWisePolicy.");
                return null;
            }

            _taskManager.Write($"Start adding security compliance baseline policy setting '{securityComplianceBaselinePolicySettingState.SettingId.GetDescription()}' to ConnectWise.");

            // Declared outside the try so the catch can serialize it into the error log; it is
            // still null if the failure happens before the model is built.
            ConnectWiseApiCreateTicketModel ticketModel = null;

            try
            {
                // Baseline board, type, subtype and budget hours are the defaults; the branches
                // below replace them for the three special settings.
                var boardName = connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyBoardName;
                var typeName = connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyTypeName;
                var subTypeName = connectWisePolicySettings.TicketSecurityComplianceBaselinePolicySubTypeName;
                var budgetHours = connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyBudgetHours;

                // These settings are routed to their own board, type and subtype.
                // MicrosoftIntuneMdmUserScope keeps the baseline budget hours, while the
                // two user-consent and standard-protection settings also override the budget.
                if (securityComplianceBaselinePolicySettingState.SettingId == SecurityComplianceBaselinePolicySetting.MicrosoftIntuneMdmUserScope)
                {
                    boardName = connectWisePolicySettings.TicketSecurityComplianceIntuneMdmUserScopeBoardName;
                    typeName = connectWisePolicySettings.TicketSecurityComplianceIntuneMdmUserScopeTypeName;
                    subTypeName = connectWisePolicySettings.TicketSecurityComplianceIntuneMdmUserScopeSubTypeName;
                }
                else if (securityComplianceBaselinePolicySettingState.SettingId == SecurityComplianceBaselinePolicySetting.UserConsentSettings)
                {
                    boardName = connectWisePolicySettings.TicketBaselineUserConsentSettingsBoardName;
                    typeName = connectWisePolicySettings.TicketBaselineUserConsentSettingsTypeName;
                    subTypeName = connectWisePolicySettings.TicketBaselineUserConsentSettingsSubTypeName;
                    budgetHours = connectWisePolicySettings.TicketBaselineUserConsentSettingsBudgetHours;
                }
                else if (securityComplianceBaselinePolicySettingState.SettingId == SecurityComplianceBaselinePolicySetting.StandardProtectionEnabled)
                {
                    boardName = connectWisePolicySettings.TicketBaselineStandardProtectionBoardName;
                    typeName = connectWisePolicySettings.TicketBaselineStandardProtectionTypeName;
                    subTypeName = connectWisePolicySettings.TicketBaselineStandardProtectionSubTypeName;
                    budgetHours = connectWisePolicySettings.TicketBaselineStandardProtectionBudgetHours;
                }
                
                // StatusName is set only for closed creation; for an open ticket it stays null, so
                // this model sets no status.
                ticketModel = new ConnectWiseApiCreateTicketModel()
                {
                    Summary = GetTicketSecurityComplianceBaselinePolicySummary(securityComplianceBaselinePolicySettingState),
                    InitialDescription = BuildTicketSecurityComplianceBaselinePolicyInitialDescription(securityComplianceBaselinePolicySettingState, createClosed),
                    CompanyIdentifier = customerConnectWiseCompanyId,
                    BoardName = boardName,
                    TypeName = typeName,
                    SubTypeName = subTypeName,
                    PriorityName = GetTicketSecurityComplianceBaselinePolicyPriorityName(connectWisePolicySettings),
                    BudgetHours = budgetHours,
                    ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings),
                    StatusName = createClosed ? connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName : null,
                };

                // Built before the API call, so in test mode the item is returned without a
                // TicketId. StatusName is not copied into the report.
                var result = new ConnectWiseSyncTicketsInfoReportDataItem()
                {
                    Type = ConnectWiseSyncTicketsInfoReportDataItemType.SecurityComplianceBaselinePolicy,
                    Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                    Summary = ticketModel.Summary,
                    InitialDescription = ticketModel.InitialDescription,
                    CompanyIdentifier = ticketModel.CompanyIdentifier,
                    BoardName = ticketModel.BoardName,
                    TypeName = ticketModel.TypeName,
                    SubTypeName = ticketModel.SubTypeName,
                    PriorityName = ticketModel.PriorityName,
                    BudgetHours = ticketModel.BudgetHours,
                    ContactEmailAddress = ticketModel.ContactEmailAddress,
                };

                // In this order: create the remote ticket, store its tracking record, then import
                // it. The record needs the ticket id that CreateTicket returns.
                if (!inputData.TestMode)
                {
                    var ticketId = connectWiseApiClient.CreateTicket(ticketModel);
                    result.TicketId = ticketId;

                    // IsTicketClosed follows createClosed, so a ticket recorded as closed is not
                    // handled as open on later runs. UpdatedDate is what the 48-hour check
                    // compares against the resolve date.
                    var connectWiseSecurityComplianceBaselinePolicyTicket = new ConnectWiseSecurityComplianceBaselinePolicyTicket
                    {
                        ItemId = orgId,
                        TicketId = ticketId,
                        SettingId = securityComplianceBaselinePolicySettingState.SettingId,
                        IsTicketClosed = createClosed,
                        CreatedDate = DateTime.Now,
                        UpdatedDate = DateTime.Now,
                    };
                    _connectWiseController.Value.AddConnectWiseSecurityComplianceBaselinePolicyTicket(connectWiseSecurityComplianceBaselinePolicyTicket);

                    ImportTicketToAzureSearch(ticketId, inputData);
                }

                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on adding security compliance baseline policy setting: " +
                                            $"'{securityComplianceBaselinePolicySettingState.SettingId.GetDescription()}'." +
                                            $"Ticket Object: {Newtonsoft.Json.JsonConvert.SerializeObject(ticketModel)}");
            }

            return null;
        }

        /// <summary>
        /// Current and expected values appear only for a non-matching setting and only when not
        /// blank; the auto-remediation line appears only for tickets created closed.
        /// </summary>
        private static string BuildTicketSecurityComplianceBaselinePolicyInitialDescription(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState, bool createClosed)
        {
            var sb = new StringBuilder();
            // Example for a non-matching setting with current "Off" and expected "On": name, "Is
            // Match: No", "Current Value: Off", "Expected Value: On", then the date.
            sb.AppendLine($"Setting Name: {securityComplianceBaselinePolicySettingState.SettingId.GetDescription()}");
            sb.AppendLine($"Is Match: {(securityComplianceBaselinePolicySettingState.IsMatch ? "Yes" : "No")}");
            if (!securityComplianceBaselinePolicySettingState.IsMatch)
            {
                if (!string.IsNullOrWhiteSpace(securityComplianceBaselinePolicySettingState.CurrentValue))
                {
                    sb.AppendLine($"Current Value: {securityComplianceBaselinePolicySettingState.CurrentValue}");
                }
                if (!string.IsNullOrWhiteSpace(securityComplianceBaselinePolicySettingState.ExpectedValue))
                {
                    sb.AppendLine($"Expected Value: {securityComplianceBaselinePolicySettingState.ExpectedValue}");
                }
            }
            if (createClosed)
            {
                sb.AppendLine($"Auto-Remediation: {(securityComplianceBaselinePolicySettingState.IsAutoRemediation ? "Yes" : "No")}");
            }
            // The "G" format in the current culture writes the short date plus the long time, so
            // the text depends on the server's culture.
            sb.AppendLine($"Date: {securityComplianceBaselinePolicySettingState.UpdatedDate.ToString("G", global::System.Globalization.CultureInfo.CurrentCulture)}");

            return sb.ToString();
        }

        /// <summary>
        /// The same summary is used whether the ticket is created open or closed.
        /// </summary>
        private static string GetTicketSecurityComplianceBaselinePolicySummary(SecurityComplianceBaselinePolicySettingState securityComplianceBaselinePolicySettingState)
        {
            return $"Security Compliance Baseline Policy - {securityComplianceBaselinePolicySettingState.SettingId.GetDescription()} does not match";
        }

        /// <summary>
        /// Every baseline policy ticket uses the high incident priority name; null settings give an
        /// empty string instead.
        /// </summary>
        private static string GetTicketSecurityComplianceBaselinePolicyPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            if (connectWisePolicySettings == null)
                return string.Empty;

            return connectWisePolicySettings.TicketIncidentPriorityHigh;
        }

        /// <summary>
        /// Closes one tracked ticket in ConnectWise and updates its record. It returns a report
        /// item only when this run moves the ticket to the close status; every other outcome
        /// returns null.
        /// </summary>
        public ConnectWiseSyncTicketsInfoReportDataItem RunAutoCloseSecurityComplianceBaselinePolicyTicket(
            int orgId,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseSecurityComplianceBaselinePolicyTicket connectWiseSecurityComplianceBaselinePolicyTicket,
            bool testMode)
        {
            // The client is checked here because this method is public and may be called from
            // outside the sync loop.
            if (connectWiseApiClient == null)
            {
                _taskManager.WriteWarning("ConnectWise api client is null.");
                return null;
            }

            // Without an auto-close status name there is no status to move to and no name to match
            // an already-closed ticket against, so nothing is read or changed.
            if (string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName))
            {
                _taskManager.WriteWarning("Security Compliance Baseline Policy Ticket \"Auto-Close Status Name\" is empty at ConnectWisePolicy.");
                return null;
            }

            _taskManager.Write($"Start auto-closing security compliance baseline policy ticket for organization id:{orgId}. Id:{connectWiseSecurityComplianceBaselinePolicyTicket.Id}. " +
                               $"Setting Name:'{connectWiseSecurityComplianceBaselinePolicyTicket.SettingId.GetDescription()}'.");

            try
            {
                var ticket = connectWiseApiClient.GetTicket(connectWiseSecurityComplianceBaselinePolicyTicket.TicketId);

                // A ticket that no longer exists is marked closed in the tracking record, even in
                // test mode, so later runs stop trying to close it. No report item results.
                if (ticket == null)
                {
                    _taskManager.WriteWarning($"Cannot find ticket by ConnectWise ticketId: {connectWiseSecurityComplianceBaselinePolicyTicket.TicketId}. Ticket probably fully removed.");

                    connectWiseSecurityComplianceBaselinePolicyTicket.IsTicketClosed = true;
                    connectWiseSecurityComplianceBaselinePolicyTicket.UpdatedDate = DateTime.Now;
                    _connectWiseController.Value.UpdateConnectWiseSecurityComplianceBaselinePolicyTicket(connectWiseSecurityComplianceBaselinePolicyTicket);

                    return null;
                }

                // Status closedness is per board, so the statuses come from the ticket's own board
                // rather than from a shared list.
                var connectWiseApiBoardStatusInfos = connectWiseApiClient.GetBoardStatuses(ticket.Board.Id);
                var boardStatus = connectWiseApiBoardStatusInfos.Find(x => x.Id == ticket.Status.Id);
                // A ticket counts as already closed when its board flags its current status as
                // closed, or when its status name equals the auto-close name, ignoring case. Only
                // the record is updated then, because no change was made in ConnectWise.
                if ((boardStatus != null && boardStatus.ClosedStatus) ||
                    string.Equals(ticket.Status.Name?.Trim(), connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName, StringComparison.InvariantCultureIgnoreCase))
                {
                    connectWiseSecurityComplianceBaselinePolicyTicket.IsTicketClosed = true;
                    connectWiseSecurityComplianceBaselinePolicyTicket.UpdatedDate = DateTime.Now;
                    _connectWiseController.Value.UpdateConnectWiseSecurityComplianceBaselinePolicyTicket(connectWiseSecurityComplianceBaselinePolicyTicket);

                    return null;
                }

                // The close status is found by name on the ticket's board, with both sides trimmed
                // and compared ignoring case.
                var closedStatus = connectWiseApiBoardStatusInfos.Find(x => string.Equals(x.Name.Trim(), connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));
                // If the board has no such status, the record stays open, so the close is tried
                // again on each run until the board or the setting changes.
                if (closedStatus == null)
                {
                    _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                              $"'{connectWisePolicySettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName}' at board '{ticket.Board.Name}'.");
                    return null;
                }

                if (!testMode)
                {
                    // The remote status update runs before the record is marked closed, so a
                    // failed update throws to the catch and leaves the record open for a retry.
                    connectWiseApiClient.UpdateTicketStatus(connectWiseSecurityComplianceBaselinePolicyTicket.TicketId, closedStatus.Id);
                    connectWiseSecurityComplianceBaselinePolicyTicket.IsTicketClosed = true;
                    connectWiseSecurityComplianceBaselinePolicyTicket.UpdatedDate = DateTime.Now;
                    _connectWiseController.Value.UpdateConnectWiseSecurityComplianceBaselinePolicyTicket(connectWiseSecurityComplianceBaselinePolicyTicket);

                    // The note goes in after the record is stored. If adding the note throws, the
                    // record stays closed but this method returns null from the catch.
                    connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                    {
                        TicketId = connectWiseSecurityComplianceBaselinePolicyTicket.TicketId,
                        Text = SecurityComplianceBaseLinePolicyTicket_AutoClosedByCYNEDEX,
                        MarkAsDiscussion = true,
                    });
                }

                // Built from the ticket as it was fetched before the close, so it shows the
                // ticket's earlier data. In test mode it is still returned, showing which ticket
                // would be closed.
                return new ConnectWiseSyncTicketsInfoReportDataItem
                {
                    Type = ConnectWiseSyncTicketsInfoReportDataItemType.SecurityComplianceBaselinePolicy,
                    Action = ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose,
                    TicketId = ticket.Id,
                    Summary = ticket.Summary,
                    InitialDescription = ticket.InitialDescription,
                    CompanyIdentifier = ticket.CompanyIdentifier,
                    BoardName = ticket.Board?.Name,
                    TypeName = ticket.Type?.Name,
                    SubTypeName = ticket.SubType?.Name,
                    PriorityName = ticket.PriorityName,
                    BudgetHours = ticket.BudgetHours,
                    ContactEmailAddress = ticket.ContactEmailAddress,
                };
            }
            catch (Exception ex)
            {
                // All exceptions here, including API failures, are logged with the record id and
                // setting name, and null is returned.
                _taskManager.WriteError(ex, $"Error on auto-closing security compliance baseline policy ticket for organization id:{orgId}. Id:{connectWiseSecurityComplianceBaselinePolicyTicket.Id}. Setting Name:'{connectWiseSecurityComplianceBaselinePolicyTicket.SettingId.GetDescription()}'.");
            }

            return null;
        }
    }
}
