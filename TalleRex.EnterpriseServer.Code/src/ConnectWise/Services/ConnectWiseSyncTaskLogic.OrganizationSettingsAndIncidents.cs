/*
 * Decides whether an organization qualifies for ConnectWise ticket sync, merges the organization's
 * own ticket policy over the global one, and turns Microsoft Defender incidents into ConnectWise
 * tickets. For one organization, RunIncidentsSyncForOrganization reads its incidents and keeps
 * those with no stored ConnectWise record. It creates a ticket for each, stores the
 * incident-to-ticket link, comments back on the incident and passes the ticket id to the ticket
 * importer. It then runs auto-close over the stored records it read before any ticket was created.
 * TestMode builds the same report items but skips every external write, and a failure on one item
 * is logged without stopping the run.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.MicrosoftThreatProtectionApi;
using Task = System.Threading.Tasks.Task;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Main checks

        /// <summary>
        /// Runs its checks in a fixed order and stops at the first one that decides. A package
        /// without the "MicrosoftOnlineServices" service fails, then an organization without O365
        /// settings fails, then an external tenant passes. Otherwise the result is whether a
        /// policy-match relationship exists. Only the first two failures are logged, so a false
        /// result from the policy check leaves no log line.
        /// </summary>
        private bool CheckIfOrganizationHaveMOSSettings(int packageId, int orgId)
        {
            // A service id of zero or below is treated as "service not present" for this package.
            if (_packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices") <= 0)
            {
                _taskManager.Write($"MOS service doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            //check O365 settings setuped 
            if (!_organizationController.Value.IsO365SettingsSetUp(orgId))
            {
                _taskManager.Write($"O365 settings doesn't setup for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            // An external tenant passes at this point, so the policy-match check below never runs
            // for it.
            if (_organizationController.Value.GetOrganizationO365Settings(orgId).IsExternalTenantBool)
            {
                return true;
            }

            //check sync with deployed policy is on
            var policyMatchRelationshipExists = false;
            // The check is passed to RepeatingRunAttempts with an attempt count of 3 and the
            // DelayBeforeLocationsReload delay. Only the value from the last assignment that
            // finishes is returned.
            global::TalleRex.Providers.Base.Common.Utils.RepeatingRunAttempts(3, DelayBeforeLocationsReload, () =>
            {
                policyMatchRelationshipExists = _microsoftOnlineServicesController.Value.PolicyMatchRelationshipExists(orgId, true);
            });
            return policyMatchRelationshipExists;
        }

        #region ExchangeOnline
        /// <summary>
        /// Exchange Online presence is decided by the package alone; orgId is used only in the log
        /// message.
        /// </summary>
        private bool CheckIfOrganizationHaveExchangeOnline(int packageId, int orgId)
        {
            if (!_exchangeOnlineController.Value.IsExchangeOnlineExists(packageId))
            {
                _taskManager.Write($"Exchange Online doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Gives the contact email for new tickets. When the settings are missing, or the address
        /// is empty or whitespace, it returns null, so a blank address is never passed on as "  ".
        /// </summary>
        private string GetTicketContactEmailAddress(OrganizationAzureSecuritySettings organizationAzureSecuritySettings)
        {
            if (organizationAzureSecuritySettings == null || string.IsNullOrWhiteSpace(organizationAzureSecuritySettings.ConnectWiseTicketContactEmailAddress))
            {
                return null;
            }

            return organizationAzureSecuritySettings.ConnectWiseTicketContactEmailAddress;
        }

        /// <summary>
        /// A selectedUserId of zero or below means "all customers of the owner". A positive id
        /// narrows the result to that one customer. In both cases, only customers with a non-blank
        /// ConnectWiseCompanyId are returned.
        /// </summary>
        private IEnumerable<UserInfo> GetCustomersWithCompanyId(int ownerUserId, int selectedUserId)
        {
            if (selectedUserId <= 0)
            {
                var customersWithCompanyId = _userController.Value.GetUsers(ownerUserId, true, false, false);
                // The logged count is taken before the company-id filter, so it can be larger than
                // the number of customers actually returned.
                _taskManager.Write($"Customers Count: {customersWithCompanyId.Count}.");
                // Where is lazy, so the filter runs only when the caller enumerates the result.
                return customersWithCompanyId.Where(x => !string.IsNullOrWhiteSpace(x.ConnectWiseCompanyId));
            }

            var selectedCustomer = _userController.Value.GetUser(selectedUserId);
            if (selectedCustomer == null)
            {
                // A deleted customer gives a warning and an empty result rather than an exception,
                // so the scheduled task keeps running.
                _taskManager.WriteWarning($"Customer with id:'{selectedUserId}' doesn't exist anymore. Please update scheduler task.");
                return Enumerable.Empty<UserInfo>();
            }

            if (string.IsNullOrWhiteSpace(selectedCustomer.ConnectWiseCompanyId))
            {
                return Enumerable.Empty<UserInfo>();
            }

            return new UserInfo[] { selectedCustomer };
        }

        #endregion

        #region Tickets Import

        /// <summary>
        /// Same merge as the private overload, but it discards the organization's service level id.
        /// </summary>
        public ConnectWisePolicySettingsModel GetConnectWiseSettingsForOrganization(int orgId, ConnectWisePolicySettingsModel connectWiseSettings)
        {
            return GetConnectWiseSettingsForOrganization(orgId, connectWiseSettings, out _);
        }

        /// <summary>
        /// Returns null when the organization has no service level id, or when the id is not a key
        /// in the given dictionary. A lookup of 5 against keys {1, 2} gives null, not an exception.
        /// </summary>
        private static OrganizationServiceLevel GetOrganizationServiceLevel(int? orgServiceLevelId, IReadOnlyDictionary<int, OrganizationServiceLevel> organizationServiceLevels)
        {
            if (!orgServiceLevelId.HasValue || !organizationServiceLevels.TryGetValue(orgServiceLevelId.Value, out var organizationServiceLevel))
            {
                return null;
            }
            
            return organizationServiceLevel;
        }

        /// <summary>
        /// Merges one organization's ticket policy overrides over the global policy. It returns the
        /// global object itself when the organization has no general settings or reading them fails,
        /// and a new copy when it has them.
        /// </summary>
        private ConnectWisePolicySettingsModel GetConnectWiseSettingsForOrganization(int orgId, ConnectWisePolicySettingsModel connectWiseSettings, out int? orgServiceLevelId)
        {
            // The out value is assigned before the try, so it is set on every path, including the
            // catch.
            orgServiceLevelId = null;

            try
            {
                var organizationGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(orgId);
                // This is set before the null check and before any step that can throw. If a later
                // step throws, the caller can still get a service level id while the returned
                // settings are the global ones.
                orgServiceLevelId = organizationGeneralSettings?.OrganizationServiceLevelId;
                if (organizationGeneralSettings is null)
                {
                    return connectWiseSettings;
                }

                // Overrides are written to a copy so the global instance, which is reused for
                // other organizations, is not changed. Groups whose override flag is off keep the
                // global values from the copy.
                var orgSettings = connectWiseSettings.ShallowCopy();
                
                // Each flag replaces its whole group of fields at once, copied as stored, empty
                // values included. With only the priority flag set, just the five priority names
                // change and every board, type and budget stays global.
                if (organizationGeneralSettings.ConnectWiseTicketIncidentOverrideGlobalPolicy)
                {
                    orgSettings.TicketBoardName = organizationGeneralSettings.ConnectWiseTicketIncidentBoardName;
                    orgSettings.TicketTypeName = organizationGeneralSettings.ConnectWiseTicketIncidentTypeName;
                    orgSettings.TicketSubTypeName = organizationGeneralSettings.ConnectWiseTicketIncidentSubTypeName;
                    orgSettings.TicketBudgetHours = organizationGeneralSettings.ConnectWiseTicketIncidentBudgetHours;
                    orgSettings.TicketIncidentAutoCloseEnabled = organizationGeneralSettings.ConnectWiseTicketIncidentAutoCloseEnabled;
                }

                if (organizationGeneralSettings.ConnectWiseTicketIncidentPriorityOverrideGlobalPolicy)
                {
                    orgSettings.TicketIncidentPriorityInformational = organizationGeneralSettings.ConnectWiseTicketIncidentPriorityInformational;
                    orgSettings.TicketIncidentPriorityLow = organizationGeneralSettings.ConnectWiseTicketIncidentPriorityLow;
                    orgSettings.TicketIncidentPriorityMedium = organizationGeneralSettings.ConnectWiseTicketIncidentPriorityMedium;
                    orgSettings.TicketIncidentPriorityHigh = organizationGeneralSettings.ConnectWiseTicketIncidentPriorityHigh;
                    orgSettings.TicketIncidentPriorityEmergency = organizationGeneralSettings.ConnectWiseTicketIncidentPriorityEmergency;
                }
                
                if (organizationGeneralSettings.ConnectWiseTicketRecommendationOverrideGlobalPolicy)
                {
                    orgSettings.TicketRecommendationBoardName = organizationGeneralSettings.ConnectWiseTicketRecommendationBoardName;
                    orgSettings.TicketRecommendationTypeName = organizationGeneralSettings.ConnectWiseTicketRecommendationTypeName;
                    orgSettings.TicketRecommendationSubTypeName = organizationGeneralSettings.ConnectWiseTicketRecommendationSubTypeName;
                    orgSettings.TicketRecommendationBudgetHours = organizationGeneralSettings.ConnectWiseTicketRecommendationBudgetHours;
                }
                
                // Contact overrides change the status name used for inactive contacts and the
                // portal security level name, not any ticket board settings.
                if (organizationGeneralSettings.ConnectWiseContactOverrideGlobalPolicy)
                {
                    orgSettings.InactiveContactTicketStatusName = organizationGeneralSettings.ConnectWiseInactiveContactTicketStatusName;
                    orgSettings.ContactPortalSecurityLevelName = organizationGeneralSettings.ConnectWiseContactPortalSecurityLevelName;
                }
                
                if (organizationGeneralSettings.ConnectWiseTicketRiskDetectionOverrideGlobalPolicy)
                {
                    orgSettings.TicketRiskDetectionBoardName = organizationGeneralSettings.ConnectWiseTicketRiskDetectionBoardName;
                    orgSettings.TicketRiskDetectionTypeName = organizationGeneralSettings.ConnectWiseTicketRiskDetectionTypeName;
                    orgSettings.TicketRiskDetectionSubTypeName = organizationGeneralSettings.ConnectWiseTicketRiskDetectionSubTypeName;
                    orgSettings.TicketRiskDetectionBudgetHours = organizationGeneralSettings.ConnectWiseTicketRiskDetectionBudgetHours;
                    // The organization's close state name is stored into the policy's close status
                    // name.
                    orgSettings.TicketRiskDetectionCloseStatusName = organizationGeneralSettings.ConnectWiseTicketRiskDetectionCloseStateName;
                    orgSettings.TicketRiskDetectionAutoCloseEnabled = organizationGeneralSettings.ConnectWiseTicketRiskDetectionAutoCloseEnabled;
                }

                if (organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateOverrideGlobalPolicy)
                {
                    orgSettings.TicketExpiringAppleCertificateBoardName = organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateBoardName;
                    orgSettings.TicketExpiringAppleCertificateTypeName = organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateTypeName;
                    orgSettings.TicketExpiringAppleCertificateSubTypeName = organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateSubTypeName;
                    orgSettings.TicketExpiringAppleCertificateBudgetHours = organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateBudgetHours;
                    orgSettings.TicketExpiringAppleCertificateAutoCloseEnabled = organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateAutoCloseEnabled;
                    orgSettings.TicketExpiringAppleCertificateAutoCloseStatusName = organizationGeneralSettings.ConnectWiseTicketExpiringAppleCertificateAutoCloseStatusName;
                }

                // This one flag also controls the Intune MDM user scope board, type and subtype,
                // not just the baseline policy fields.
                if (organizationGeneralSettings.ConnectWiseTicketSecurityComplianceBaselinePolicyOverrideGlobalPolicy)
                {
                    orgSettings.TicketSecurityComplianceBaselinePolicyBoardName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceBaselinePolicyBoardName;
                    orgSettings.TicketSecurityComplianceBaselinePolicyTypeName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceBaselinePolicyTypeName;
                    orgSettings.TicketSecurityComplianceBaselinePolicySubTypeName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceBaselinePolicySubTypeName;
                    orgSettings.TicketSecurityComplianceBaselinePolicyBudgetHours = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceBaselinePolicyBudgetHours;
                    orgSettings.TicketSecurityComplianceBaselinePolicyAutoCloseStatusName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceBaselinePolicyAutoCloseStatusName;
                    
                    orgSettings.TicketSecurityComplianceIntuneMdmUserScopeBoardName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceIntuneMdmUserScopeBoardName;
                    orgSettings.TicketSecurityComplianceIntuneMdmUserScopeTypeName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceIntuneMdmUserScopeTypeName;
                    orgSettings.TicketSecurityComplianceIntuneMdmUserScopeSubTypeName = organizationGeneralSettings.ConnectWiseTicketSecurityComplianceIntuneMdmUserScopeSubTypeName;
                }

                if (organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertOverrideGlobalPolicy)
                {
                    orgSettings.TicketEmailSecurityAlertBoardName = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertBoardName;
                    orgSettings.TicketEmailSecurityAlertTypeName = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertTypeName;
                    orgSettings.TicketEmailSecurityAlertSubTypeName = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertSubTypeName;
                    orgSettings.TicketEmailSecurityAlertBudgetHours = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertBudgetHours;
                    // The organization can override how many days back email security alerts are
                    // read, as well as the ticket fields.
                    orgSettings.TicketEmailSecurityAlertGetDataWithinLastXDays = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertGetDataWithinLastXDays;
                    orgSettings.TicketEmailSecurityAlertAutoCloseEnabled = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertAutoCloseEnabled;
                    orgSettings.TicketEmailSecurityAlertAutoCloseStatusName = organizationGeneralSettings.ConnectWiseTicketEmailSecurityAlertAutoCloseStatusName;
                }

                if (organizationGeneralSettings.ConnectWiseTicketDomainRecordsDoesNotExistOverrideGlobalPolicy)
                {
                    orgSettings.TicketDomainRecordsDoesNotExistBoardName = organizationGeneralSettings.ConnectWiseTicketDomainRecordsDoesNotExistBoardName;
                    orgSettings.TicketDomainRecordsDoesNotExistTypeName = organizationGeneralSettings.ConnectWiseTicketDomainRecordsDoesNotExistTypeName;
                    orgSettings.TicketDomainRecordsDoesNotExistSubTypeName = organizationGeneralSettings.ConnectWiseTicketDomainRecordsDoesNotExistSubTypeName;
                    orgSettings.TicketDomainRecordsDoesNotExistBudgetHours = organizationGeneralSettings.ConnectWiseTicketDomainRecordsDoesNotExistBudgetHours;
                    orgSettings.TicketDomainRecordsDoesNotExistPriorityName = organizationGeneralSettings.ConnectWiseTicketDomainRecordsDoesNotExistPriorityName;
                }
                
                return orgSettings;
            }
            catch (Exception e)
            {
                // Any failure, whether in the read or in the copy, falls back to the global
                // policy. The organization's overrides are then silently ignored for this run,
                // apart from this warning.
                _taskManager.WriteWarning($"Error on get connect wise settings for ord id:'{orgId}'." +
                    $" The global policy values will be used. Exception:'{e}'.");
                return connectWiseSettings;
            }
        }

        #region Incidents

        /// <summary>
        /// Returns the report items for this organization. Any exception that reaches this level
        /// ends the sync for the organization, and the report is returned with whatever items were
        /// added before the failure.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunIncidentsSyncForOrganization(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start incidents sync for organization id:{orgId}.");
            var reportData = new ConnectWiseSyncTicketsInfoReportData();
            try
            {
                // A window of zero or less is passed as null, and a null response becomes an empty
                // list. A setting of 0 or -1 sends null, and 7 sends 7.
                var incidents = _microsoftOnlineServicesController.Value
                    .GetMicrosoftDefenderIncidents(orgId, inputData.GetIncidentsWithinLastXDays <= 0 ? null : inputData.GetIncidentsWithinLastXDays)?.Incidents
                    ?? new List<MicrosoftDefenderIncident>();
                _taskManager.Write($"Incidents Count: {incidents.Count}.");
                // The resolved and unresolved splits only feed the logged counts. The list used
                // for ticket creation below is built from all incidents.
                var unresolvedIncidents = incidents.Where(x => x.Status?.EnumValue != MicrosoftDefenderIncidentStatusEnum.Resolved).ToList();
                _taskManager.Write($"Unresolved Incidents Count: {unresolvedIncidents.Count}.");
                var resolvedIncidents = incidents.Where(x => x.Status?.EnumValue == MicrosoftDefenderIncidentStatusEnum.Resolved).ToList();
                _taskManager.Write($"Resolved Incidents Count: {resolvedIncidents.Count}.");
                // The stored records are read before any new ticket is created, so auto-close
                // below sees only records from earlier runs.
                var crmIncidents = _connectWiseController.Value.GetConnectWiseIncidents(orgId, false);
                var incidentsToSync = new List<MicrosoftDefenderIncident>();
                // The existence check calls the controller once per incident. Any incident,
                // resolved or not, that has no stored record is queued for a new ticket.
                foreach (var incident in incidents)
                {
                    if (!_connectWiseController.Value.ConnectWiseIncidentExists(orgId, incident.IncidentId))
                    {
                        incidentsToSync.Add(incident);
                    }
                }
                _taskManager.Write($"Incidents to Sync Count: {incidentsToSync.Count}.");
                
                reportData.Items.AddRange(RunIncidentsSyncAddingToConnectWise(orgId, customerConnectWiseCompanyId, connectWiseApiClient, connectWisePolicySettings, incidentsToSync, organizationAzureSecuritySettings, inputData));
                // Auto-close runs after creation. Both lists go into the same report, with the
                // create items first.
                reportData.Items.AddRange(RunAutoCloseIncidents(connectWisePolicySettings, connectWiseApiClient, crmIncidents, inputData.TestMode));
            }
            catch (Exception e)
            {
                // e.ToString() includes inner exceptions, so an access-denied error wrapped deeper
                // still matches. The match ignores case, and a match gives a warning instead of an
                // error.
                if (e.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase) || e.ToString().Contains("Unauthorized", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Incidents sync not authorized — organization may lack an MTP/Microsoft Defender license. Organization id:{orgId}. Skipping.");
                }
                else
                {
                    _taskManager.WriteError(e, $"Error on incidents sync for organization id:{orgId}.");
                }
            }
            finally
            {
                // Runs whether the sync succeeded, was skipped as unauthorized, or failed, so
                // every start line has a matching end line.
                _taskManager.Write($"End incidents sync for organization id:{orgId}.");
            }

            return reportData;
        }

        /// <summary>
        /// Creates one ticket per incident and returns one report item per incident that did not
        /// throw. An item that fails is logged and left out of the report, and the loop goes on
        /// with the next incident.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunIncidentsSyncAddingToConnectWise(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<MicrosoftDefenderIncident> incidentsToAdd,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            // Both a null and an empty list mean nothing to add. Report creation is skipped and an
            // empty sequence is returned.
            if (incidentsToAdd == null || !incidentsToAdd.Any())
            {
                _taskManager.Write("All incidents are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var reportData = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{incidentsToAdd.Count}' incident(s) to ConnectWise.");
            foreach (var incident in incidentsToAdd)
            {
                try
                {
                    // Board, type, subtype and budget come from the incident group of the merged
                    // policy. The priority is chosen per incident, and the contact is null when no
                    // address is configured.
                    var newTicket = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = incident.IncidentName,
                        InitialDescription = BuildIncidentInitialDescription(incident),
                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketBoardName,
                        TypeName = connectWisePolicySettings.TicketTypeName,
                        SubTypeName = connectWisePolicySettings.TicketSubTypeName,
                        PriorityName = GetTicketIncidentPriorityName(connectWisePolicySettings, incident),
                        BudgetHours = connectWisePolicySettings.TicketBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                    };

                    // The report item copies the ticket fields before the ticket is sent, so test
                    // runs still report exactly what would have been created.
                    var reportItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.Incident,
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
                    
                    // In TestMode nothing below runs: no ticket, no stored record, no comment, no
                    // import. TicketId stays unset on the report item.
                    if (!inputData.TestMode)
                    {
                        // The ticket id returned here is the key for every later step: the stored
                        // record, the incident comment and the import.
                        var ticketId = connectWiseApiClient.CreateTicket(newTicket);
                        reportItem.TicketId = ticketId;

                        var incidentInfo = new ConnectWiseIncident
                        {
                            ItemId = orgId,
                            TicketId = ticketId,
                            MicrosoftDefenderIncidentId = incident.IncidentId,
                            CreatedDate = DateTime.Now,
                            IsTicketClosed = false
                        };

                        // Storing this record is what makes ConnectWiseIncidentExists skip the
                        // incident on later runs. It is also what later puts the incident in the
                        // list that auto-close reads.
                        _connectWiseController.Value.AddConnectWiseIncident(incidentInfo);
                        // Comment failures are handled inside the call, so a failed comment does
                        // not stop the import that follows.
                        AddCommentToMicrosoftIncident_TicketAutogenerated(incidentInfo, connectWisePolicySettings);
                        // The bus message carries ids as strings: ticket, incident and
                        // organization item id, with the type marked as Incident. The import
                        // result is not used here.
                        ImportSocTicketToAzureSearch(ticketId, inputData, new Base.Bot.SecurityBusMessageData
                        {
                            TicketId = ticketId.ToString(),
                            RiskyId = incident.IncidentId.ToString(),
                            RiskyType = Base.Bot.RiskyType.Incident,
                            OrgItemId = orgId.ToString(),
                        });
                    }

                    reportData.Add(reportItem);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e, $"Error on adding microsoft defender incident with id:'{incident.IncidentId}'.");
                }
            }

            return reportData;
        }

        /// <summary>
        /// Blocks on the async import with GetAwaiter().GetResult(), so the caller receives the
        /// original exception rather than an AggregateException.
        /// </summary>
        private ImportTicketResult ImportTicketToAzureSearch(int ticketId, ConnectWiseSyncTaskInputDataModel inputData)
        {
            return _azureIndexTicketImporter.Value.ImportTicket(ticketId, inputData.NotEscalateAfterHours, inputData.TopTask)
                .GetAwaiter().GetResult();
        }
        
        /// <summary>
        /// Imports first and sends the bus message only afterwards. If the import throws, no
        /// message is sent and the exception goes to the caller.
        /// </summary>
        private ImportTicketResult ImportSocTicketToAzureSearch(int ticketId, ConnectWiseSyncTaskInputDataModel inputData, Base.Bot.SecurityBusMessageData busMessage)
        {
            var result = _azureIndexTicketImporter.Value.ImportSocTicket(ticketId, inputData.NotEscalateAfterHours, inputData.TopTask)
                .GetAwaiter().GetResult();

            // Send message to TelriVan
            SendIncidentTicketToTelrivan(busMessage);
            
            return result;
        }

        /// <summary>
        /// Adds a note to the Defender incident with the ticket number and a link built from the
        /// API base URL. Any failure, including building the URL, is only logged, so the ticket and
        /// stored record stay in place.
        /// </summary>
        private void AddCommentToMicrosoftIncident_TicketAutogenerated(ConnectWiseIncident connectWiseIncident, ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            try
            {
                // The base URL is everything before the first "/api", compared ignoring case. If
                // ApiUrl has no "/api", IndexOf returns -1 and Substring throws, and the catch
                // below logs the error.
                var crmUrl = connectWisePolicySettings.ApiUrl.Substring(0, connectWisePolicySettings.ApiUrl.IndexOf("/api", StringComparison.InvariantCultureIgnoreCase));
                // The ticket id and the policy's CompanyId are placed into the query string as
                // they are, without URL encoding.
                var ticketUrl = $"{crmUrl}/services/system_io/Service/fv_sr100_request.rails?service_recid={connectWiseIncident.TicketId}&companyName={connectWisePolicySettings.CompanyId}";
                var comment = $"Connectwise Ticket Number: #{connectWiseIncident.TicketId} Autogenerated. Ticket Url: {ticketUrl}";
                _microsoftOnlineServicesController.Value.AddMicrosoftDefenderIncidentComment(connectWiseIncident.ItemId, connectWiseIncident.MicrosoftDefenderIncidentId, comment);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error on adding comment 'Ticket Autogenerated' to microsoft incident with id:{connectWiseIncident.MicrosoftDefenderIncidentId}.");
            }
        }
        
        /// <summary>
        /// Builds the ticket's initial description as one "Label: value" line per field, in a fixed
        /// order. Each line ends with Environment.NewLine, so the result also ends with a line
        /// break.
        /// </summary>
        private string BuildIncidentInitialDescription(MicrosoftDefenderIncident incident)
        {
            var sb = new global::System.Text.StringBuilder();
            // Tags are joined with ", ", so ["a", "b"] gives "a, b". A null or empty array gives
            // an empty value, and the "Tags:" line is still written.
            var tags = incident.Tags != null && incident.Tags.Length > 0 ? string.Join(", ", incident.Tags) : string.Empty;
            sb.AppendLine($"Incident Id: {incident.IncidentId}");
            sb.AppendLine($"Incident Uri: {incident.IncidentUri}");
            sb.AppendLine($"Incident Name: {incident.IncidentName}");
            sb.AppendLine($"Tags: {tags}");
            sb.AppendLine($"Severity: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentSeverityEnum(incident.Severity)}");
            sb.AppendLine($"Investigation State: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentInvestigationState(incident)}");
            sb.AppendLine($"Categories: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentCategories(incident)}");
            sb.AppendLine($"Impacted Assets: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentImpactedAssests(incident)}");
            sb.AppendLine($"Active Alerts: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentActiveAlerts(incident)}");
            sb.AppendLine($"Service Sources: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderServiceSources(incident)}");
            sb.AppendLine($"Detection Sources: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderDetectionSources(incident)}");
            sb.AppendLine($"First Activity: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderFirstActivity(incident)}");
            sb.AppendLine($"Last Activity: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderLastActivity(incident)}");
            sb.AppendLine($"Status: {MicrosoftDefenderIncidentHelper.FormatMicrosoftDefenderIncidentStatusEnum(incident.Status)}");
            // Missing text fields print as an empty value, so every label line appears even when
            // data is absent.
            sb.AppendLine($"Assigned To: {incident.AssignedTo ?? string.Empty}");
            sb.AppendLine($"Classification: {incident.Classification ?? string.Empty}");
            sb.AppendLine($"Determination: {incident.Determination ?? string.Empty}");
            // Uses the general "G" format in the server's current culture, so the text depends on
            // the culture the task runs under. A missing time prints as empty.
            sb.AppendLine($"Created Date: {(incident.CreatedTime.HasValue ? incident.CreatedTime.Value.ToString("G", global::System.Globalization.CultureInfo.CurrentCulture) : string.Empty)}");

            var alertEntitiesDescription = BuildIncidentAlertEntitiesDescription(incident);
            // The alert entity block is appended only when it has non-whitespace content, so no
            // trailing blank section is added.
            if (!string.IsNullOrWhiteSpace(alertEntitiesDescription))
            {
                sb.AppendLine(alertEntitiesDescription);
            }
            
            return sb.ToString();
        }

        #endregion
        #endregion
    }
}
