/*
 * Raises and retires ConnectWise tickets for Intune Apple VPP tokens of one organization, with the
 * ticket IDs stored in a ConnectWise expiring-token table.
 * RunExpiringAppleVppTokensSyncForOrganization reads the Intune tokens and the stored records,
 * then splits the tokens into three groups: tokens that need a new ticket, tokens whose ticket may
 * be closed, and tokens with no longer any record in Intune. New tickets are built and sent by
 * RunExpiringAppleVppTokensSyncAddingToConnectWise, which stores one record per ticket. Those
 * records are later matched by RunAutoCloseExpiringAppleVppTokensTickets to close the tickets. In
 * test mode no ticket, record or note is written, but report items are still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
{
    #region Expiring Apple VPP Tokens
    
         /// <summary>
         /// Returns the collected report items even when a step throws, because the catch only logs
         /// the error; items added before the failure stay in the result.
         /// </summary>
         private ConnectWiseSyncTicketsInfoReportData RunExpiringAppleVppTokensSyncForOrganization(int orgId,
             string customerConnectWiseCompanyId,
             ConnectWiseApiClient connectWiseApiClient,
             ConnectWisePolicySettingsModel connectWisePolicySettings,
             OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
             ConnectWiseSyncTaskInputDataModel inputData)
         {
             _taskManager.Write($"Start expiring apple VPP tokens sync for organization id:{orgId}.");

             var result = new ConnectWiseSyncTicketsInfoReportData();
             try
             {
                // A null list means the tokens are not set up, and the method stops before any
                // closing. An empty list goes on, so every stored record then counts as deleted
                // and its ticket becomes a candidate for closing.
                var intuneTokens = _microsoftOnlineServicesController.Value.GetIntuneAppleVppTokens(orgId, false);
                if (intuneTokens is null) {
                    _taskManager.Write("Apple VPP Tokens are not setup.");
                    return result;
                }
                
                // The null filter fetches all stored records for the organization, whatever their
                // closed flag; these records are the only memory of which tokens already have a
                // ticket.
                var existingConnectWiseTokens = _connectWiseController.Value.GetConnectWiseExpiringAppleVppTokens(orgId, null, false);
                var intuneTokenIdSet = intuneTokens.Select(t => t.Id).ToHashSet();
                
                // A token needs a ticket only if auto-renew is not set to true and it expires
                // within 30 days, or Intune reports it as ExpiresSoon or Expired. For example,
                // with expiry 20 days out and auto-renew false or null it qualifies; the same
                // token with auto-renew true does not.
                var expiringTokens = intuneTokens
                        .Where(t => t.EnableAutoRenew != true &&
                                    ((t.ExpirationDateTime.HasValue &&
                                      t.ExpirationDateTime.Value <= DateTime.Now.AddDays(30)) ||
                                     t.State?.EnumValue == IntuneAppleVppTokenState.ExpiresSoon ||
                                     t.State?.EnumValue == IntuneAppleVppTokenState.Expired))
                        .ToList();
                
                if (expiringTokens.Any())
                {
                    var expiringTokenIdSetForAdd = expiringTokens.Select(t => t.Id).ToHashSet();
                    
                    // Keeps only the stored records that belong to currently expiring tokens, so
                    // the filter below skips any token that already has a record, whether its
                    // ticket is open or closed.
                    var existingRecords = existingConnectWiseTokens
                        .Where(r => expiringTokenIdSetForAdd.Contains(r.AppleVppTokenId))
                        .ToList();
                    
                    // A token with an existing record is never ticketed again by this path, so at
                    // most one ticket is raised per token ID while its record exists.
                    var tokensToAdd = expiringTokens
                        .Where(t => existingRecords.All(r => r.AppleVppTokenId != t.Id))
                        .ToList();
                    
                    _taskManager.Write($"Expiring Apple VPP Tokens to Sync Count: {tokensToAdd.Count}.");
                    
                    result.Items.AddRange(
                            RunExpiringAppleVppTokensSyncAddingToConnectWise(orgId,
                                customerConnectWiseCompanyId,
                                connectWiseApiClient,
                                connectWisePolicySettings,
                                tokensToAdd,
                                organizationAzureSecuritySettings,
                                inputData));
                }
                
                // The close candidates are tokens outside the expiring set whose expiry lies more
                // than 30 days away, such as a renewed token. Example: a token expiring 45 days
                // out qualifies; a token with auto-renew on that expires in 20 days is in neither
                // group and is left alone.
                var expiringTokenIdSet = expiringTokens.Select(t => t.Id).ToHashSet();
                // The query is lazy, so DateTime.Now here is read when the Concat below is
                // enumerated, not at this line.
                var autoRenewEnabledTokenIds = intuneTokens
                    .Where(t => !expiringTokenIdSet.Contains(t.Id) &&
                                t.ExpirationDateTime.HasValue && 
                                t.ExpirationDateTime.Value > DateTime.Now.AddDays(30))
                    .Select(t => t.Id);
                
                // A deleted token is any stored token ID absent from the current Intune list; the
                // hash set removes duplicate records for the same ID.
                var deletedTokenIds = existingConnectWiseTokens
                    .Select(r => r.AppleVppTokenId)
                    .Where(id => !intuneTokenIdSet.Contains(id))
                    .ToHashSet();

                // A single ID can be both renewed and deleted only in theory, but Distinct keeps
                // each ID once. The deleted set is also passed on so the closing note can tell the
                // two cases apart.
                var tokenIdsToClose = autoRenewEnabledTokenIds
                    .Concat(deletedTokenIds)
                    .Distinct()
                    .ToList();

                if (tokenIdsToClose.Any())
                {
                    result.Items.AddRange(RunAutoCloseExpiringAppleVppTokensTickets(orgId,
                        connectWisePolicySettings,
                        connectWiseApiClient,
                        tokenIdsToClose,
                        deletedTokenIds,
                        inputData.TestMode));
                }
             }
             catch (Exception e)
             {
                 _taskManager.WriteError(e, $"Error on expiring apple VPP tokens sync for organization id:{orgId}.");
             }
             finally
             {
                 _taskManager.Write($"End expiring apple VPP tokens sync for organization id:{orgId}.");
             }
             
             return result;
         }
         
         /// <summary>
         /// Creates one ticket per token and returns one Create report item per token that did not
         /// throw; a failure on one token is logged and the loop goes on with the next.
         /// </summary>
         private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunExpiringAppleVppTokensSyncAddingToConnectWise(int orgId,
             string customerConnectWiseCompanyId,
             ConnectWiseApiClient connectWiseApiClient,
             ConnectWisePolicySettingsModel connectWisePolicySettings,
             List<IntuneAppleVppToken> tokensToAdd,
             OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
             ConnectWiseSyncTaskInputDataModel inputData)
         {
             if (tokensToAdd is null || !tokensToAdd.Any())
             {
                 _taskManager.Write("All expiring apple VPP tokens are already synced.");
                 return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
             }

             var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();
             _taskManager.Write($"Start adding '{tokensToAdd.Count}' expiring apple VPP tokens to ConnectWise.");

             // The builder is made once and reused for every token in the loop.
             var createTicketModelBuilder = ConnectWiseApiAlertHierarchyModelBuilder.Default
                 .Check(cfg => cfg.CreateTicketModelBuilder);

             foreach (var token in tokensToAdd)
             {
                 try
                 {
                     // Expired means Intune says Expired or the expiry is already in the past;
                     // otherwise the summary says expiring soon. A token 10 days from expiry with
                     // state ExpiresSoon therefore gets the expiring-soon summary.
                     var isExpired = token.State?.EnumValue == IntuneAppleVppTokenState.Expired ||
                                     (token.ExpirationDateTime.HasValue && token.ExpirationDateTime.Value < DateTime.Now);
                     // The priority always comes from the policy's high incident priority, not
                     // from a setting for this ticket type.
                     var baseCreatedTicketModel = new ConnectWiseApiCreateTicketModel
                     {
                         Summary = isExpired
                             ? TicketName_AppleVppTokenExpired
                             : TicketName_AppleVppTokenExpiringSoon,
                         InitialDescription = BuildExpiringAppleVppTokenInitialDescription(token),
                         CompanyIdentifier = customerConnectWiseCompanyId,
                         BoardName = connectWisePolicySettings.TicketExpiringAppleVppTokenBoardName,
                         TypeName = connectWisePolicySettings.TicketExpiringAppleVppTokenTypeName,
                         SubTypeName = connectWisePolicySettings.TicketExpiringAppleVppTokenSubTypeName,
                         PriorityName = connectWisePolicySettings.TicketIncidentPriorityHigh,
                         BudgetHours = connectWisePolicySettings.TicketExpiringAppleVppTokenBudgetHours,
                         ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                     };

                     // The model returned by the builder, not the base model, is what gets sent
                     // and reported, so any change made by the preparation step shows up in both.
                     var createdTicketModel = createTicketModelBuilder.BuildCreateTicket1(e => e.OnTicketPreparation, baseCreatedTicketModel);
                     
                     var alert = new ConnectWiseSyncTicketsInfoReportDataItem
                     {
                         Type = ConnectWiseSyncTicketsInfoReportDataItemType.ExpiringAppleVppToken,
                         Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                         Summary = createdTicketModel.Summary,
                         InitialDescription = createdTicketModel.InitialDescription,
                         CompanyIdentifier = createdTicketModel.CompanyIdentifier,
                         BoardName = createdTicketModel.BoardName,
                         TypeName = createdTicketModel.TypeName,
                         SubTypeName = createdTicketModel.SubTypeName,
                         PriorityName = createdTicketModel.PriorityName,
                         BudgetHours = createdTicketModel.BudgetHours,
                         ContactEmailAddress = createdTicketModel.ContactEmailAddress
                     };
                     // In test mode the alert is reported without a TicketId and no record is
                     // stored, so the same tokens are counted again on each test run.
                     if (!inputData.TestMode)
                     {
                        var createdTicketId = connectWiseApiClient.CreateTicket(createdTicketModel);
                        
                        alert.TicketId = createdTicketId;

                        // This record links the token to its ticket; its absence is what makes a
                        // token eligible for a new ticket, and the auto-close step looks tickets
                        // up through it.
                        var expiringAppleVppTokenRecord = new ConnectWiseExpiringAppleVppToken
                        {
                            ItemId = orgId,
                            TicketId = createdTicketId,
                            AppleVppTokenId = token.Id,
                            IsTicketClosed = false,
                            CreatedDate = DateTime.Now
                        };
                        
                        // The record is written only after the ticket is created; if this call or
                        // the import throws, the catch skips the alert for this token even though
                        // the ticket already exists.
                        _connectWiseController.Value.AddConnectWiseExpiringAppleVppToken(expiringAppleVppTokenRecord);
                        ImportTicketToAzureSearch(createdTicketId, inputData);
                     }
                     result.Add(alert);
                 }
                 catch (Exception e)
                 {
                     _taskManager.WriteError(e, $"Error on adding expiring apple VPP token with id:'{token.Id}'.");
                 }
             }
             return result;
         }

         /// <summary>
         /// Writes one labelled line per token field; null text fields and missing dates become
         /// empty values, so every label is always present.
         /// </summary>
         private static string BuildExpiringAppleVppTokenInitialDescription(IntuneAppleVppToken token)
         {
             var sb = new StringBuilder();
             sb.AppendLine($"Token ID: {token.Id ?? string.Empty}");
             sb.AppendLine($"Apple ID: {token.AppleId ?? string.Empty}");
             sb.AppendLine($"Token Name: {token.Token ?? string.Empty}");
             sb.AppendLine($"Organization Name: {token.OrganizationName ?? string.Empty}");
             sb.AppendLine($"State: {token.State?.EnumValue.ToString() ?? string.Empty}");
             sb.AppendLine($"Token Location: {token.CountryOrRegion ?? string.Empty}");
             // The "G" format gives the general short date and long time in the current culture,
             // so the text depends on the server's culture settings.
             sb.AppendLine($"Expiration Date: {(token.ExpirationDateTime.HasValue ? token.ExpirationDateTime.Value.ToString("G") : string.Empty)}");
             sb.AppendLine($"Last Updated: {(token.LastModifiedDateTime.HasValue ? token.LastModifiedDateTime.Value.ToString("G") : string.Empty)}");
             return sb.ToString();
         }

         /// <summary>
         /// Checks each stored record for the given token IDs and returns one AutoClose item per
         /// ticket it closes or would close in test mode. Tickets that are already closed, or gone
         /// or forbidden, are only marked closed in the table and not reported.
         /// </summary>
         public IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunAutoCloseExpiringAppleVppTokensTickets(
             int orgId,
             ConnectWisePolicySettingsModel connectWisePolicySettings,
             ConnectWiseApiClient connectWiseApiClient,
             List<string> tokenIdsToAutoClose,
             HashSet<string> deletedTokenIds,
             bool testMode)
         {
             _taskManager.Write($"Number of VPP token records for auto-closing check: {tokenIdsToAutoClose?.Count ?? 0}.");
             
             // A null or empty ID list returns before the start and end log lines and before any
             // database call.
             if (tokenIdsToAutoClose is null || !tokenIdsToAutoClose.Any())
             {
                 return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
             }
             
             var result = new List<ConnectWiseSyncTicketsInfoReportDataItem>();
             _taskManager.Write("Start auto-closing expiring Apple VPP token tickets.");
             try
             {
                 // Only records whose token ID is in the list are loaded; the closed flag is not
                 // part of this filter.
                 var records = _connectWiseController.Value.GetConnectWiseExpiringAppleVppTokens(orgId, tokenIdsToAutoClose, false);
                 foreach (var record in records)
                 {
                     try
                     {
                         // A null ticket means the helper has already marked the record closed
                         // after a 404 or 403 reply.
                         var ticket = RunAutoCloseExpiringAppleVppTokensGetTicket(connectWiseApiClient, record);
                         if (ticket is null)
                         {
                             continue;
                         }

                         // Whether a ticket is closed comes from its board status, not from its
                         // status name, so any status flagged as closed on that board counts.
                         var ticketStatusInfo = connectWiseApiClient.GetBoardStatus(ticket.Status.Id, ticket.Board.Id);
                         _taskManager.Write($"Ticket '{record.TicketId}' is {(ticketStatusInfo.ClosedStatus ? "closed" : "not closed yet")}. Current Status: '{ticket.Status.Name}'.");

                         // A ticket closed in ConnectWise by hand is only synced back to the
                         // record; no note is added and no report item is made. This update
                         // happens even in test mode.
                         if (ticketStatusInfo.ClosedStatus)
                         {
                             record.IsTicketClosed = true;
                             _connectWiseController.Value.UpdateConnectWiseExpiringAppleVppToken(record);
                             continue;
                         }
                         
                         _taskManager.Write($"Auto-Close Expiring Apple VPP Tokens Enabled: {connectWisePolicySettings.TicketExpiringAppleVppTokenAutoCloseEnabled}");

                         // When auto-close is off, open tickets stay open and their records stay
                         // unchanged, so they are checked again on the next run.
                         if (!connectWisePolicySettings.TicketExpiringAppleVppTokenAutoCloseEnabled)
                         {
                             continue;
                         }

                         if (string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketExpiringAppleVppTokenAutoCloseStatusName))
                         {
                             _taskManager.WriteWarning("Expiring Apple VPP Token Ticket Auto-Close Status Name is empty at ConnectWisePolicy.");
                             continue;
                         }

                         var allBoardStatuses = connectWiseApiClient.GetBoardStatuses(ticket.Board.Id);
                         int? statusIdToCloseWith = null;
                         // The status is matched on trimmed names with invariant, case-insensitive
                         // comparison, and the first match wins; for example a policy name "
                         // Resolved " matches a board status "resolved".
                         var selectedTicketBoardStatus = allBoardStatuses
                             .FirstOrDefault(x => string.Equals(x.Name.Trim(), connectWisePolicySettings.TicketExpiringAppleVppTokenAutoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));
                         if (selectedTicketBoardStatus != null)
                         {
                             statusIdToCloseWith = selectedTicketBoardStatus.Id;
                         }
                         else
                         {
                             _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                                       $"'{connectWisePolicySettings.TicketExpiringAppleVppTokenAutoCloseStatusName}' at board '{ticket.Board.Name}'.");
                             continue;
                         }

                         // The status is updated before the record is marked, so if the update
                         // throws, the record stays open and the ticket is tried again next run.
                         if (!testMode)
                         {
                             connectWiseApiClient.UpdateTicketStatus(record.TicketId, statusIdToCloseWith);

                             record.IsTicketClosed = true;
                             _connectWiseController.Value.UpdateConnectWiseExpiringAppleVppToken(record);
                             // The note text depends on whether the token ID is in the deleted
                             // set, which separates a removed token from a renewed one.
                             connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                             {
                                 TicketId = record.TicketId,
                                 Text = (deletedTokenIds != null && deletedTokenIds.Contains(record.AppleVppTokenId)) 
                                     ? ExpiringAppleVppTokenTicket_AutoClosedRemovedByCYNEDEX 
                                     : ExpiringAppleVppTokenTicket_AutoClosedByCYNEDEX,
                                 MarkAsDiscussion = true
                             });
                         }
                         
                         // Report fields come from the ticket as read before the update, so the
                         // reported status data reflects the state before closing.
                         result.Add(new ConnectWiseSyncTicketsInfoReportDataItem
                         {
                             Type = ConnectWiseSyncTicketsInfoReportDataItemType.ExpiringAppleVppToken,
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
                             ContactEmailAddress = ticket.ContactEmailAddress
                         });
                     }
                     catch (Exception e)
                     {
                         // A failure on one record is logged with its ticket ID and the loop moves
                         // on to the next record.
                         _taskManager.WriteError(e, $"Error on auto-closing expiring Apple VPP token ticket with id '{record.TicketId}' for organization id:{orgId}.");
                     }
                 }
             }
             catch (Exception e)
             {
                 // This outer handler catches failures outside the per-record handler, such as
                 // loading the records, and then returns the items collected so far.
                 _taskManager.WriteError(e, $"Error on auto-closing expiring Apple VPP token tickets for organization id:{orgId}.");
             }
             finally
             {
                 _taskManager.Write("End of auto-closing expiring Apple VPP token tickets.");
             }

             return result;
         }

         /// <summary>
         /// Reads the ticket for a record and returns null when ConnectWise replies 404 or 403,
         /// after marking the record closed so it is not checked again.
         /// </summary>
         private ConnectWiseApiTicket RunAutoCloseExpiringAppleVppTokensGetTicket(
             ConnectWiseApiClient connectWiseApiClient,
             ConnectWiseExpiringAppleVppToken record)
         {
             try
             {
                 return connectWiseApiClient.GetTicket(record.TicketId);
             }
             catch (global::ConnectWiseProxy.GeneratedProxy.ApiException e)
             {
                 // Both not-found and forbidden are treated as final, since the ticket can no
                 // longer be read or updated through this client. The database update happens even
                 // in test mode.
                 if (e.StatusCode == 404 || e.StatusCode == 403)
                 {
                     _taskManager.Write($"Ticket with id:'{record.TicketId}' doesn't exist anymore or access is forbidden. " +
                                        $"The ticket will be marked as closed in the database. " +
                                        $"ConnectWise Exception: {ParseConnectWiseApiException(e)}");

                     record.IsTicketClosed = true;
                     _connectWiseController.Value.UpdateConnectWiseExpiringAppleVppToken(record);
                     return null;
                 }

                 // Any other API status code is rethrown to the caller's per-record handler, so
                 // the record stays open and is retried on the next run.
                 throw;
             }
         }
    #endregion
}
