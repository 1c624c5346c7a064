/*
 * Turns Azure AD risky users and risky sign-ins into ConnectWise tickets for one organization and
 * reports each ticket it creates, or would create in test mode. For sign-ins,
 * RunRiskySignInsSyncForOrganization reads the risk detection policy to pick the look-back days
 * and risk states, fetches the sign-ins, drops those already recorded in the database by request
 * id, and hands the rest to RunRiskySignInsSyncAddingToConnectWise. Both adding methods first call
 * CloseCompletedRiskDetectionsTickets, then build one ticket model per item from the summary,
 * description and priority helpers. Outside test mode they pass that model, with a user key and a
 * detection key, to CreateOrUpdateRiskyTicketWithTransaction. Failures are logged through
 * _taskManager rather than thrown, so one bad item does not stop the rest.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Sync Risky Users

        /// <summary>
        /// Builds one ticket per risky user in the list it is given and returns one report item for
        /// each user whose processing did not throw. No filtering of already synced users happens
        /// here.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunRiskyUsersSyncAddingToConnectWise(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserModel> riskyUsersToAdd,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            // A null or empty list returns at once, before a database context is opened and before
            // completed tickets are closed, so neither of those steps runs.
            if (riskyUsersToAdd == null || riskyUsersToAdd.Count == 0)
            {
                _taskManager.Write("All risky users are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var createdItems = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{riskyUsersToAdd.Count}' risky user(s) to ConnectWise.");
            // One context serves the close step and every loop iteration, and it is disposed when
            // the method returns.
            using var dbContext = _dbContextFactory.Create();

            // Close completed ConnectWise tickets for risky users
            CloseCompletedRiskDetectionsTickets(
                inputData.TestMode,
                dbContext,
                connectWiseApiClient,
                connectWisePolicySettings);

            // Each user is handled inside its own try block, so an exception for one user skips
            // only that user.
            foreach (var riskyUser in riskyUsersToAdd)
            {
                try
                {
                    // Board, type, subtype and budget hours come from the shared risk detection
                    // policy settings. Only the summary, description and priority depend on the
                    // user, and the contact comes from the organization's security settings.
                    var ticketToCreate = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = BuildRiskyUserSummary(riskyUser),
                        InitialDescription = BuildRiskyUserInitialDescription(riskyUser),

                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketRiskDetectionBoardName,
                        TypeName = connectWisePolicySettings.TicketRiskDetectionTypeName,
                        SubTypeName = connectWisePolicySettings.TicketRiskDetectionSubTypeName,
                        PriorityName = GetTicketRiskyUserPriorityName(connectWisePolicySettings, riskyUser),
                        BudgetHours = connectWisePolicySettings.TicketRiskDetectionBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings),
                    };

                    // The report item copies every field of the ticket model, so a test mode run
                    // reports exactly what would have been sent.
                    var createdTicketItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.RiskyUser,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,

                        Summary = ticketToCreate.Summary,
                        InitialDescription = ticketToCreate.InitialDescription,

                        CompanyIdentifier = ticketToCreate.CompanyIdentifier,
                        BoardName = ticketToCreate.BoardName,
                        TypeName = ticketToCreate.TypeName,
                        SubTypeName = ticketToCreate.SubTypeName,
                        PriorityName = ticketToCreate.PriorityName,
                        BudgetHours = ticketToCreate.BudgetHours,
                        ContactEmailAddress = ticketToCreate.ContactEmailAddress,
                    };

                    // In test mode nothing is written to ConnectWise or the database, but the
                    // report item is still returned.
                    if (!inputData.TestMode)
                    {
                        // Both keys come from the same risky user Id with the "D" format, so for
                        // this detection type the user key and the detection key are equal.
                        var userExternalKey = riskyUser.Id.ToString("D");
                        var riskDetectionExternalKey = riskyUser.Id.ToString("D");
                        var riskDetectionType = RiskDetectionType.RiskyUser;

                        // The report item is passed along with the ticket model. If this call
                        // throws, control jumps to the catch block and the item is never added to
                        // the result.
                        CreateOrUpdateRiskyTicketWithTransaction(orgId, connectWiseApiClient, dbContext, userExternalKey,
                            ticketToCreate, riskDetectionType, riskDetectionExternalKey, createdTicketItem, connectWisePolicySettings, inputData);
                    }

                    // Reached in test mode too, and in live mode only after the create-or-update
                    // call returned without an exception.
                    createdItems.Add(createdTicketItem);
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop moves on to the next user.
                    _taskManager.WriteError(ex, $"Error on adding risky user with id:'{riskyUser.Id}'.");
                }
            }

            return createdItems;
        }

        /// <summary>
        /// A null user yields an empty summary. Otherwise the summary is the fixed prefix followed
        /// by the principal name, for example "Risky User Detection - " plus the UPN.
        /// </summary>
        private static string BuildRiskyUserSummary(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserModel riskyUser)
        {
            if (riskyUser == null) return string.Empty;
            return $"Risky User Detection - {riskyUser.UserPrincipalName}";
        }

        /// <summary>
        /// Unlike the summary builder, this one dereferences riskyUser directly, so the user must
        /// not be null. Enum fields are turned into text by RiskyUsersAndSignInsHelper, and null
        /// name fields become empty strings.
        /// </summary>
        private string BuildRiskyUserInitialDescription(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserModel riskyUser)
        {
            var sb = new StringBuilder();
            // RiskDetectionType.RiskyUser.ToString() gives the enum member name, so this line
            // reads "Risk User Id: RiskyUser:" followed by the user's Id.
            sb.AppendLine($"Risk User Id: {RiskDetectionType.RiskyUser.ToString()}:{riskyUser.Id.ToString()}");
            sb.AppendLine($"Risk Detail: {TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.RiskyUsersAndSignInsHelper.FormatRiskyUserRiskDetailEnum(riskyUser.RiskDetail)}");
            sb.AppendLine($"Risk State: {TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.RiskyUsersAndSignInsHelper.FormatRiskyUserRiskStateEnum(riskyUser.RiskState)}");
            sb.AppendLine($"Risk Level: {TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.RiskyUsersAndSignInsHelper.FormatRiskyUserRiskLevelEnum(riskyUser.RiskLevel)}");
            sb.AppendLine($"User Display Name: {riskyUser.UserDisplayName ?? string.Empty}");
            sb.AppendLine($"User Principal Name: {riskyUser.UserPrincipalName ?? string.Empty}");
            // The "G" format is the general short date and long time pattern of the current
            // culture, so the text depends on the server's culture settings.
            sb.AppendLine($"Risk Last Updated: {riskyUser.RiskLastUpdatedDateTime.ToString("G")}");
            sb.AppendLine($"Risk Status: {TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.RiskyUsersAndSignInsHelper.FormatRiskyUserStatus(riskyUser)}");
            return sb.ToString();
        }

        /// <summary>
        /// Maps the user's risk level to one of the incident priority names in the policy settings.
        /// For example Low gives TicketIncidentPriorityLow and None gives
        /// TicketIncidentPriorityInformational.
        /// </summary>
        private string GetTicketRiskyUserPriorityName(TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWisePolicySettingsModel connectWisePolicySettings, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserModel riskyUser)
        {
            // A missing level, or a level whose text did not parse to an enum value, logs a
            // warning and falls back to the medium priority instead of failing the ticket.
            if (riskyUser.RiskLevel == null || riskyUser.RiskLevel.EnumValue == null)
            {
                _taskManager.WriteWarning(
                    $"Risky User Risk Level is empty or not expected enum value. " +
                    $"Medium Priority will be used by default. RiskyUserId: '{riskyUser.Id}'. " +
                    $"Severity:'{riskyUser.RiskLevel?.Value}'.");

                return connectWisePolicySettings.TicketIncidentPriorityMedium;
            }

            switch (riskyUser.RiskLevel.EnumValue)
            {
                // Hidden is treated like High and gets the high priority.
                case TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserRiskLevelEnum.Hidden:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
                case TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserRiskLevelEnum.None:
                    return connectWisePolicySettings.TicketIncidentPriorityInformational;
                case TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserRiskLevelEnum.Low:
                    return connectWisePolicySettings.TicketIncidentPriorityLow;
                case TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserRiskLevelEnum.Medium:
                    return connectWisePolicySettings.TicketIncidentPriorityMedium;
                case TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskyUserRiskLevelEnum.High:
                // High and any enum value not listed above share the high priority.
                default:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
            }
        }

        #endregion

        #region Sync Risky Sign-Ins

        /// <summary>
        /// Runs the whole sign-in sync for one organization and returns its report data. Every
        /// exception is caught, so the caller always gets a result, empty when anything failed
        /// before tickets were added.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunRiskySignInsSyncForOrganization(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start risky sign-ins sync for organization id:{orgId}.");

            var result = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                // Get Risk Detection Policy
                var azureRiskDetectionPolicy = _microsoftOnlineServicesController.Value.GetRiskDetectionPolicy(orgId, out var lastSuccessfulTaskRiskDetectionPolicySettings, out var getRiskDetectionPolicySyncFromLastSuccessfulTask);

                // Get Risky Signin Days
                var riskySigninDays = getRiskDetectionPolicySyncFromLastSuccessfulTask ? lastSuccessfulTaskRiskDetectionPolicySettings.RiskDetectionPolicy.RiskSigninDays : azureRiskDetectionPolicy.RiskSigninDays;
                // The days and the states both come from the last successful task's policy when
                // the controller reports that flag, and otherwise from the live Azure policy. A
                // value of 0 means no look-back window, so an empty result is returned, and the
                // finally block still logs the end.
                if (riskySigninDays == 0)
                {
                    _taskManager.WriteWarning("Get Risky Sign-Ins Within Last X Days is empty at Azure RiskDetectionPolicy.");
                    return result;
                }

                // Get Risky Sign-Ins from Provider
                var riskyUsersSignIns = _microsoftOnlineServicesController.Value.GetRiskySignIns(
                    orgId,
                    riskySigninDays,
                    getRiskDetectionPolicySyncFromLastSuccessfulTask 
                        ? lastSuccessfulTaskRiskDetectionPolicySettings.RiskDetectionPolicy.RiskSigninStates.Select(x => (RiskySignInRiskState)x).ToArray()
                        : azureRiskDetectionPolicy.RiskSigninStates.Select(x => (RiskySignInRiskState) x).ToArray());


                // When the controller returns null, the count in this message is printed as empty
                // text.
                _taskManager.Write($"Risky Sign-ins count:{riskyUsersSignIns?.Count}");
                // No sign-ins means nothing to add, so the empty result is returned without a
                // database lookup.
                if (riskyUsersSignIns == null || riskyUsersSignIns.Count == 0)
                {
                    return result;
                }

                // WORKAROUND: Not all risky sign-ins are getting returned via API call, so we will get them
                // here assuming that:
                // - if they are in the database (processed) we won't process them again
                // - if they are not in the database (not processed) we will process them
                var existingCompleteConnectWiseRiskySignIns = _connectWiseController.Value.GetConnectWiseRiskySignIns(
                    orgId,
                    riskyUsersSignIns.Select(x => x.RequestId).ToList());
                // Stored records are matched by their RiskySignInId against each sign-in's
                // RequestId, which is the value sent in the query above.
                var existingCompleteConnectWiseRiskySignInsIds = existingCompleteConnectWiseRiskySignIns.Select(x => x.RiskySignInId).ToList();

                // Do not sync processed ones
                var pendingRiskyUsersSignIns = riskyUsersSignIns.Where(x => !existingCompleteConnectWiseRiskySignInsIds.Contains(x.RequestId)).ToList();
                // Contains on a list makes this filter compare every fetched sign-in against every
                // stored id.
                _taskManager.Write($"Risky Sign-ins to Sync Count: {pendingRiskyUsersSignIns.Count}.");

                // Add to ConnectWise
                result.Items.AddRange(
                   RunRiskySignInsSyncAddingToConnectWise(
                       orgId,
                       customerConnectWiseCompanyId,
                       connectWiseApiClient,
                       connectWisePolicySettings,
                       pendingRiskyUsersSignIns,
                       organizationAzureSecuritySettings,
                       inputData));
            }
            catch (Exception ex)
            {
                // The check looks for "Forbidden" anywhere in the exception's full text, inner
                // exceptions and stack trace included, ignoring case. A match is logged as a
                // warning instead of an error.
                if (ex.ToString().Contains("Forbidden", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.WriteWarning($"Risky sign-ins sync not authorized (tenant may lack required license). Organization id:{orgId}.");
                }
                else
                {
                    _taskManager.WriteError(ex, $"Error on risky sign-ins sync for organization id:{orgId}.");
                }
            }
            finally
            {
                // Written on every path, including the early returns inside the try block.
                _taskManager.Write($"End risky sign-ins sync for organization id:{orgId}.");
            }

            // AddRange is the last step in the try block, so after any exception the returned data
            // has no items.
            return result;
        }

        /// <summary>
        /// Same flow as the risky user method, applied to sign-ins. The caller has already removed
        /// sign-ins whose request id is recorded as complete.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunRiskySignInsSyncAddingToConnectWise(
            int orgId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn> riskySignInsToAdd,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            // As with risky users, an empty or null list skips the database context and the close
            // step entirely.
            if (riskySignInsToAdd == null || riskySignInsToAdd.Count == 0)
            {
                _taskManager.Write("All risky sign-ins are already synced.");
                return Array.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            var createdItems = new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{riskySignInsToAdd.Count}' risky sign-in(s) to ConnectWise.");
            // Shared by the close step and all iterations, and disposed when the method returns.
            using var dbContext = _dbContextFactory.Create();

            // Close completed ConnectWise tickets for risk detections
            CloseCompletedRiskDetectionsTickets(
                inputData.TestMode,
                dbContext,
                connectWiseApiClient,
                connectWisePolicySettings);

            // An exception for one sign-in is caught inside the loop, so the remaining sign-ins
            // are still processed.
            foreach (var riskySignIn in riskySignInsToAdd)
            {
                try
                {
                    // Priority comes from GetTicketRiskySignInPriorityName; every other policy
                    // field matches the risky user ticket.
                    var ticketToCreate = new ConnectWiseApiCreateTicketModel
                    {
                        Summary = BuildRiskySignInSummary(riskySignIn),
                        InitialDescription = BuildRiskySignInInitialDescription(riskySignIn),

                        CompanyIdentifier = customerConnectWiseCompanyId,
                        BoardName = connectWisePolicySettings.TicketRiskDetectionBoardName,
                        TypeName = connectWisePolicySettings.TicketRiskDetectionTypeName,
                        SubTypeName = connectWisePolicySettings.TicketRiskDetectionSubTypeName,
                        PriorityName = GetTicketRiskySignInPriorityName(connectWisePolicySettings, riskySignIn),
                        BudgetHours = connectWisePolicySettings.TicketRiskDetectionBudgetHours,
                        ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings),
                    };

                    // Mirrors the ticket model so the report shows the same values in test mode
                    // and in live mode.
                    var createdTicketItem = new ConnectWiseSyncTicketsInfoReportDataItem
                    {
                        Type = ConnectWiseSyncTicketsInfoReportDataItemType.RiskySignIn,
                        Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,

                        Summary = ticketToCreate.Summary,
                        InitialDescription = ticketToCreate.InitialDescription,

                        CompanyIdentifier = ticketToCreate.CompanyIdentifier,
                        BoardName = ticketToCreate.BoardName,
                        TypeName = ticketToCreate.TypeName,
                        SubTypeName = ticketToCreate.SubTypeName,
                        PriorityName = ticketToCreate.PriorityName,
                        BudgetHours = ticketToCreate.BudgetHours,
                        ContactEmailAddress = ticketToCreate.ContactEmailAddress,
                    };

                    // Test mode skips the ticket and database work but still reports the item.
                    if (!inputData.TestMode)
                    {
                        // Unlike risky users, the two keys differ here: the user key is the
                        // sign-in's UserId and the detection key is its RequestId, the same value
                        // the caller filters on.
                        var userExternalKey = riskySignIn.UserId;
                        var riskDetectionExternalKey = riskySignIn.RequestId;
                        var riskDetectionType = RiskDetectionType.RiskySignIn;
                        
                        CreateOrUpdateRiskyTicketWithTransaction(orgId, connectWiseApiClient, dbContext, userExternalKey,
                            ticketToCreate, riskDetectionType, riskDetectionExternalKey, createdTicketItem, connectWisePolicySettings, inputData);
                    }

                    // Added only when the create-or-update call, if it ran, did not throw.
                    createdItems.Add(createdTicketItem);
                }
                catch (Exception ex)
                {
                    // Logs the failing sign-in by its RequestId and continues with the next one.
                    _taskManager.WriteError(ex, $"Error on adding risky sign-in with id:'{riskySignIn.RequestId}'.");
                }
            }

            return createdItems;
        }

        /// <summary>
        /// Queues one message for a ticket on the Security queue and blocks until the send
        /// completes.
        /// </summary>
        private void SendIncidentTicketToTelrivan(SecurityBusMessageData messageData)
        {
            try
            {
                // The list always holds exactly one message. Its TicketId is copied from the data,
                // and the whole data object is serialized with Newtonsoft.Json as the message
                // body.
                var ticketsIndexesMessages = new List<TicketBusMessage>
                {
                    new TicketBusMessage
                    {
                        TicketId = messageData.TicketId,
                        MessageData = JsonConvert.SerializeObject(messageData),
                    }
                };

                // Wait syncronously
                _azureBusConnector.Value.SendMessages(QueueType.Security, ticketsIndexesMessages.ToArray(), CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so a caller cannot tell whether the
                // message was sent.
                _taskManager.WriteError(ex, $"Error on sending ticket to azure index:'{messageData.TicketId}'.");
            }
        }

        /// <summary>
        /// A null sign-in yields an empty summary. Otherwise it uses the same "Risky User Detection
        /// - " prefix as the risky user summary, followed by the sign-in's principal name.
        /// </summary>
        private static string BuildRiskySignInSummary(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.RiskySignIn riskySignIn)
        {
            if (riskySignIn == null) return string.Empty;
            return $"Risky User Detection - {riskySignIn.UserPrincipalName}";
        }

        #endregion
    }
}
