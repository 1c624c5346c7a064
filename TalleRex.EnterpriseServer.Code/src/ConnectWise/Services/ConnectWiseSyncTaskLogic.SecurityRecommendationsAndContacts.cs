/*
 * Turns active Defender security recommendations into ConnectWise tickets, and syncs an
 * organization's locations and users to a ConnectWise company as contacts. Recommendation sync
 * drops ids already stored as mappings for the organization. It builds each ticket from policy
 * settings and, outside test mode, creates the ticket, stores the mapping and imports the ticket
 * into search. Contact sync resolves the company and loads ConnectWise lookup lists and the
 * optional VIP field. It then runs location, active-user and deleted-user sync in that order and
 * gathers their report items. Failures are written to the task log instead of being thrown to the
 * caller.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Returns one report item for each recommendation handled without an exception. A
        /// recommendation that fails before its mapping is saved gets no stored id, so the filter
        /// below lets it through again on a later run.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunSecurityRecommendationsSyncAddingToConnectWise(
            int orgId, string customerConnectWiseCompanyId, ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings, List<EMSSecurityRecommendation> windowsDefenderActiveRecommendations,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings, string tenantId, ConnectWiseSyncTaskInputDataModel inputData)
        {
            // make sure recommendations are not inserted twice
            var windowsDefenderIds = windowsDefenderActiveRecommendations.Select(x => x.Id).ToList();
            // The lookup is scoped by organization id and the incoming ids, so only mappings saved
            // for this organization count as already synced.
            var existingConnectWiseSecurityRecommendations = _connectWiseController.Value
                .GetConnectWiseSecurityRecommendations(orgId, windowsDefenderIds);

            // Keeps just the recommendation ids; these are matched against the incoming ids below.
            var connectWiseSecurityRecommendationsIds = existingConnectWiseSecurityRecommendations
                .Select(x => x.WindowsDefenderRecommendationId).ToList();

            // Example: incoming ids A, B and C with a stored mapping for B leave A and C to sync.
            var filteredWindowsDefenderActiveRecommendations = windowsDefenderActiveRecommendations
                .Where(x => !connectWiseSecurityRecommendationsIds.Contains(x.Id)).ToList();

            _taskManager.Write(
                $"Active Security Recommendations to Sync Count: {filteredWindowsDefenderActiveRecommendations.Count}.");

            // When there is nothing left to send, an empty sequence is returned rather than null,
            // so callers can enumerate the result without a check.
            if (filteredWindowsDefenderActiveRecommendations == null || !filteredWindowsDefenderActiveRecommendations.Any())
            {
                _taskManager.Write("All security recommendations are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var tickets = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{filteredWindowsDefenderActiveRecommendations.Count}' security recommendation(s) to ConnectWise.");

            foreach (var recommendation in filteredWindowsDefenderActiveRecommendations)
            {
                try
                {
                    // Board, type, subtype and budget hours come straight from the policy.
                    // Priority is chosen from the recommendation severity, and the contact email
                    // comes from the organization's Azure security settings.
                    var ticket = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = BuildSecurityRecommendationSummary(recommendation),
                        InitialDescription = BuildSecurityRecommendationInitialDescription(recommendation, tenantId),
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketRecommendationBoardName,
                        TypeName = connectWisePolicySettings.TicketRecommendationTypeName,
                        SubTypeName = connectWisePolicySettings.TicketRecommendationSubTypeName,
                        PriorityName = GetTicketRecommendationPriorityName(connectWisePolicySettings, recommendation.Severity),
                        BudgetHours = connectWisePolicySettings.TicketRecommendationBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                    };

                    // The report item copies every ticket field, so a test-mode report still shows
                    // what would have been created. TicketId is set only when a ticket is actually
                    // created.
                    var item = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.SecurityRecommendation,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                        Summary = ticket.Summary,
                        InitialDescription = ticket.InitialDescription,
                        CompanyIdentifier = ticket.CompanyIdentifier,
                        BoardName = ticket.BoardName,
                        TypeName = ticket.TypeName,
                        SubTypeName = ticket.SubTypeName,
                        PriorityName = ticket.PriorityName,
                        BudgetHours = ticket.BudgetHours,
                        ContactEmailAddress = ticket.ContactEmailAddress
                    };

                    // In test mode no API call is made, no mapping is stored and nothing is
                    // imported. The item is still reported, without a ticket id.
                    if (!inputData.TestMode)
                    {
                        // The ticket id returned here is needed by the mapping and the search
                        // import that follow, so ticket creation must come first.
                        var ticketId = connectWiseApiClient.CreateTicket(ticket);

                        item.TicketId = ticketId;
                        // ItemId holds the organization id. On later runs the duplicate filter at
                        // the start of this method reads this mapping to skip the recommendation.
                        var securityRecommendation = new ConnectWiseSecurityRecommendation
                        {
                            ItemId = orgId,
                            TicketId = ticketId,
                            WindowsDefenderRecommendationId = recommendation.Id
                        };
                        _connectWiseController.Value.AddConnectWiseSecurityRecommendation(securityRecommendation);

                        ImportTicketToAzureSearch(ticketId, inputData);
                    }

                    tickets.Add(item);
                }
                catch (Exception exception)
                {
                    // The error is logged and the loop moves on to the next recommendation. The
                    // failed one is not added to the report.
                    _taskManager.WriteError(exception, $"Error on adding windows defender recommendation with id:'{recommendation.Id}'.");
                }
            }

            return tickets;
        }

        private string BuildSecurityRecommendationSummary(WindowsDefenderRecommendation recommendation)
        {
            // Example: a recommendation named "Update agent" gives "Security Recommendation -
            // Update agent".
            return $"Security Recommendation - {recommendation.RecommendationName}";
        }

        private string BuildSecurityRecommendationInitialDescription(WindowsDefenderRecommendation recommendation,
            string tenantId)
        {
            // Each field goes on its own line through AppendLine, which uses the platform newline.
            var description = new StringBuilder();

            description.AppendLine($"Security Recommendation: {recommendation.RecommendationName}");
            description.AppendLine($"Weaknesses: {recommendation.Weaknesses}");
            description.AppendLine($"Recommendation Category: {WindowsDefenderRecommendationHelper.FormatSecurityRecommendationCategory(recommendation)}");
            description.AppendLine($"Related Component: {recommendation.RelatedComponent}");
            description.AppendLine($"Vendor Name: {recommendation.Vendor}");
            description.AppendLine($"Exploit Available: {(recommendation.PublicExploit ? "Yes" : "No")}");
            // Reads "Yes" only when the threat list is non-null and has at least one entry. A null
            // list reads "No".
            description.AppendLine($"Has Known Threats: {((recommendation.AssociatedThreats != null && recommendation.AssociatedThreats.Any()) ? "Yes" : "No")}");
            description.AppendLine($"Has Associated Alerts: {(recommendation.ActiveAlert ? "Yes" : "No")}");
            description.AppendLine($"Exposed Machines: {recommendation.ExposedMachinesCount}");
            description.AppendLine($"Total Machines: {recommendation.TotalMachineCount}");
            description.AppendLine($"Status: {recommendation.Status}");
            description.AppendLine($"Remediation Type: {WindowsDefenderRecommendationHelper.FormatSecurityRecommendationRemediationType(recommendation.RemediationType)}");
            // F2 formats to two decimals in the current culture; for example, 1.5 becomes "1.50".
            description.AppendLine($"Exposure Score Impact: {recommendation.ExposureImpact.ToString("F2")}");
            description.AppendLine($"Configuration Score Impact: {recommendation.ConfigScoreImpact.ToString("F2")}");
            // The tenant id is passed as the format argument to the URL template constant.
            description.AppendLine($"Url: {string.Format(MicrosoftDefender_SecurityRecommendationsUrl, tenantId)}");

            return description.ToString();
        }

        private string GetTicketRecommendationPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings,
            EMSSecurityRecommendationSeverityEnum securityRecommendationSeverity)
        {
            // Low maps to the Low setting and Medium to the Medium setting. High and any other
            // severity value map to the High setting. All three come from the
            // TicketIncidentPriority settings.
            switch (securityRecommendationSeverity)
            {
                case EMSSecurityRecommendationSeverityEnum.Low:
                    return connectWisePolicySettings.TicketIncidentPriorityLow;

                case EMSSecurityRecommendationSeverityEnum.Medium:
                    return connectWisePolicySettings.TicketIncidentPriorityMedium;

                case EMSSecurityRecommendationSeverityEnum.High:
                default:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
            }
        }

        /// <summary>
        /// Returns a report holding items from location, active-user and deleted-user sync. If a
        /// later step throws, items from the steps already finished stay in the result.
        /// </summary>
        private ConnectWiseSyncContactsReportData RunContactsSyncForOrganization(int orgId, int packageId, string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient, ConnectWisePolicySettingsModel connectWisePolicySettings,
            ServiceLevel[] serviceLevels, List<Country> countries, ConnectWiseSyncTaskInputDataModel taskInputDataModel)
        {
            _taskManager.Write($"Start contacts sync for organization id:{orgId}.");

            var result = new ConnectWiseSyncContactsReportData();

            try
            {
                // An unknown identifier returns the empty report straight away, with no further
                // API calls.
                var connectWiseCompany = connectWiseApiClient.GetCompany(customerConnectWiseCompanyId);

                if (connectWiseCompany == null)
                {
                    _taskManager.WriteWarning($"Cannot find related ConnectWise company by identifier: '{customerConnectWiseCompanyId}'.");
                    return result;
                }

                // A missing status name only produces a warning; the sync continues.
                if (string.IsNullOrWhiteSpace(connectWisePolicySettings.InactiveContactTicketStatusName))
                {
                    _taskManager.WriteWarning($"Inactive Contact Ticket Status Name is empty at ConnectWisePolicy.");
                }

                var context = _packageController.Value.GetPackageContext(packageId, false);

                // Each lookup list falls back to an empty list when the API returns null, so the
                // sync methods below always receive non-null lists.
                var contactsDepartments = connectWiseApiClient.GetCompanyContactsDepartments() ??
                                          new List<ConnectWiseApiCompanyContactsDepartment>();

                var contactsTypes =
                    connectWiseApiClient.GetCompanyContactsTypes() ?? new List<ConnectWiseApiCompanyContactsType>();

                var connectWiseCountries = connectWiseApiClient.GetCompanyCountries() ??
                                           new List<ConnectWiseApiCompanyCountry>();

                var connectWiseStates = connectWiseApiClient.GetCompanyStates() ??
                                        new List<ConnectWiseApiCompanyState>();

                var portalSecurityLevels = connectWiseApiClient.GetCompanyPortalSecurityLevels() ??
                                           new List<ConnectWiseApiCompanyPortalSecurityLevel>();

                // Stays null when the policy field name is blank or no matching field exists at
                // ConnectWise. It is passed to the active-user sync as null in those cases.
                ConnectWiseApiSystemUserDefinedField contactUserDefinedField = null;

                if (string.IsNullOrWhiteSpace(connectWisePolicySettings.ContactVipCustomFieldName))
                {
                    _taskManager.Write($"Contact VIP Custom Field Name is empty.");
                }
                else
                {
                    // The field is looked up on the contact screen by the name set in the policy.
                    contactUserDefinedField = connectWiseApiClient.GetSystemUserDefinedField(
                        ConnectWiseApiConstants.SystemUserDefinedFields.ContactScreenId,
                        connectWisePolicySettings.ContactVipCustomFieldName);

                    if (contactUserDefinedField == null)
                    {
                        _taskManager.WriteWarning($"Cannot find VIP custom field at ConnectWise by " +
                                                  $"ScreenId:{ConnectWiseApiConstants.SystemUserDefinedFields.ContactScreenId} and FieldName:{connectWisePolicySettings.ContactVipCustomFieldName}.");
                    }
                }

                // Task.Run with .Result blocks until the async location sync finishes. A failure
                // surfaces as an AggregateException, which the catch below logs. Locations run
                // first, then active users, then deleted users.
                result.Items.AddRange(Task.Run(async () =>
                    await SyncOrganizationLocationsWithConnectWise(orgId, connectWiseApiClient, connectWiseCompany, connectWiseCountries, connectWiseStates, countries, taskInputDataModel)).Result);
                result.Items.AddRange(RunActiveUsersSyncToConnectWise(orgId, context, serviceLevels,
                    connectWisePolicySettings, connectWiseApiClient, connectWiseCompany,
                    contactsDepartments, contactsTypes, portalSecurityLevels, taskInputDataModel.TestMode,
                    contactUserDefinedField));
                // Deleted-user sync gets neither the lookup lists nor the VIP field, only the
                // policy, client, company and test flag.
                result.Items.AddRange(RunDeletedUsersSyncToConnectWise(orgId, context, serviceLevels,
                    connectWisePolicySettings, connectWiseApiClient, connectWiseCompany, taskInputDataModel.TestMode));
            }
            catch (Exception e)
            {
                // The error is logged and the report is returned with whatever items were gathered
                // before the failure.
                _taskManager.WriteError(e, $"Error on contacts sync for organization id:{orgId}.");
            }
            finally
            {
                // Runs on every path, including the early return when the company is missing, so
                // each start message has a matching end message.
                _taskManager.Write($"End contacts sync for organization id:{orgId}.");
            }

            return result;
        }
    }
}
