/*
 * Runs a two-way sync of user attributes between Azure AD and the local directory for one
 * organization, tracked as a task. It loads the organization and its O365 settings, then asks
 * PrepareUsersListsForSyncing for the AAD users, the AD users and a new delta link. AAD users are
 * written to their matching Exchange accounts first, then AD users are pushed to AAD. Each user is
 * handled in its own try, so one failure doesn't stop the rest. Finally the delta link and start
 * time are saved for the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController
    {
        [Hashurize("itemId")]
        [Hashurize("aadUsersPriority")]
        public static ResultObject ImportAndSyncAzureAdUsers(int itemId, bool aadUsersPriority)
        {
            // The task is opened before any work, and the finally block always completes it,
            // including on both early returns inside the try.
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT", "SYNC_AZURE_AD_USERS");

            try
            {
                Organization org = OrganizationController.GetOrganization(itemId);

                if (org == null)
                {
                    result.IsSuccess = false;
                    // A missing organization is the only case here that marks the result failed
                    // and attaches an error.
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));

                    return result;
                }

                OrganizationO365Settings o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                int serviceId = GetMosServiceId(org.PackageId);

                // With no Microsoft Online service in the package or no tenant id, it returns
                // without adding an error, and nothing is synced or saved.
                if (serviceId == 0 || o365Settings?.TenantId == null)
                {
                    return result;
                }

                MicrosoftOnlineServices mosProxy = GetMicrosoftOnlineServices(serviceId, 0);
                // The same context reads the previous sync result and is later handed to
                // SaveSyncResult, so both use one unit of work.
                using (EnterpriseServerContext dbContext = new EnterpriseServerContext())
                {
                    // FirstOrDefault gives null when this organization has no stored result yet.
                    // That null is passed on as is to both PrepareUsersListsForSyncing and
                    // SaveSyncResult.
                    Base.Azure.AzureUsersSyncResult lastSyncResult = dbContext.AzureUsersSyncResults.FirstOrDefault(r => r.OrganizationItemId == itemId);

                    IEnumerable<Providers.MicrosoftOnlineServices.AzureAD.User> aadUsers;
                    List<OrganizationUserWhenChanged> adUsers;
                    string currentDeltaLink;

                    // Taken before both change lists are gathered. Saved with the sync result, it
                    // marks where this pass started for the next run.
                    DateTime currentLocalTime = DateTime.Now;

                    PrepareUsersListsForSyncing(
                        itemId, aadUsersPriority, lastSyncResult, mosProxy, o365Settings, out aadUsers, out adUsers, out currentDeltaLink);

                    // Sync from AAD to AD
                    if (aadUsers.Any())
                    {
                        TaskManager.Write("AAD -> AD syncing for '" + org.Name + "'");

                        foreach (var user in aadUsers)
                        {
                            ExchangeAccount ea = ExchangeServerController.GetAccountByAccountName(user.UserPrincipalName);

                            // AAD users whose principal name has no Exchange account, or whose
                            // account is a room, are skipped.
                            if (ea == null || ea.AccountType == ExchangeAccountType.Room)
                            {
                                continue;
                            }

                            try
                            {
                                TaskManager.Write($"AAD -> AD syncing attempt for '{user.UserPrincipalName}'");
                                var updateUserResult = UpdateAdUserAttributes(itemId, user, ea);

                                result.InfoMessages.AddRange(updateUserResult.InfoMessages);

                                foreach (string message in updateUserResult.InfoMessages)
                                {
                                    TaskManager.Write(message);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Per-user errors are only logged. They add nothing to the result,
                                // and the loop goes on.
                                TaskManager.WriteError(ex, $"Error when sync AAD -> AD '{user.UserPrincipalName}'");
                            }
                        }
                    }

                    // Sync from AD to AAD
                    if (adUsers.Any())
                    {
                        TaskManager.Write("AD -> AAD syncing for '" + org.Name + "'");

                        // Get users from AAD for update AD users
                        OrganizationUser[] aadUsersFromAD = mosProxy.GetADUsersFromAADUsers(o365Settings,
                            adUsers.Select(u => new OrganizationUser(u)).ToArray());

                        // The AAD users are fetched once for the whole batch, and that array is
                        // passed to every per-user update rather than queried per user.
                        foreach (var user in adUsers)
                        {
                            try
                            {
                                // ToList enumerates the update's messages once. If they are
                                // produced lazily, the update still runs only once, even though
                                // the messages are read twice below.
                                var updateResult = UpdateAadUserAttributes(user, mosProxy, o365Settings, aadUsersFromAD).ToList();

                                result.InfoMessages.AddRange(updateResult);

                                foreach (string message in updateResult)
                                {
                                    TaskManager.Write(message);
                                }
                            }
                            catch (Exception ex)
                            {
                                TaskManager.WriteError(ex, $"Error when sync AD -> AAD '{user.UserPrincipalName}'");
                            }
                        }
                    }

                    // Save sync results
                    SaveSyncResult(itemId, lastSyncResult, currentDeltaLink, dbContext, currentLocalTime);
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged only. IsSuccess is not changed here, and the sync
                // result is not saved if the error came before that step.
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteResultTask(result);
            }

            return result;
        }
    }
}
