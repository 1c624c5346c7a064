/*
 * Manages Office 365 tenant users and partner subscriptions through three channels: the partner
 * API client handles subscriptions and orders, an MSOnline PowerShell runspace handles partner
 * contracts and user removal, and the Graph API client handles user lookups, passwords, enabling
 * and synchronization. Most public methods log start and end and check that the partner user name
 * and password are set. Runspace methods open a runspace, connect, run one command and always
 * close the runspace in finally. On failure most methods log the exception and throw whatever
 * Throw returns. SetO365UserPassword and the credential checks in several methods report problems
 * through the returned result instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Core;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Interfaces;
using TalleRex.Providers.ResultObjects;



namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        #region MicrosoftOnlineServices

        /// <summary>
        /// Blocks on each async partner call through Task.Run(...).Result, so a failed call
        /// surfaces as an AggregateException in the catch. Returns null in every path except
        /// RemoveSuspension, which returns the Id of the subscription that the post sends back.
        /// </summary>
        public virtual Guid? UpdateOfferLicenseQuantity(OrganizationO365Settings settings, O365Offer offer, int quantity, SubscriptionStateAction subscriptionAction)
        {
            Log.WriteStart($"{nameof(UpdateOfferLicenseQuantity)}");
            try
            {
                var partnerClient = GetPartnerApiClient(settings);

                Log.WriteWarning($"{nameof(UpdateOfferLicenseQuantity)} started");

                // First throws when no Active or Suspended subscription has this offer URL,
                // compared after lower-casing both sides. Suspended subscriptions are included so
                // that a later call can remove the suspension.
                var subscription = Task.Run(async () =>
                {
                    return await partnerClient.CrestSubscriptionCollection.ExecuteAsync();
                }).Result
                    .First(x =>
                       x.OfferUri.ToLower() == offer.OfferUrl.ToLower()
                       && (x.State == MosSubscriptionState.Active || x.State == MosSubscriptionState.Suspended));

                CrestEntitlement entitlement = Task.Run(async () =>
                {
                    // Uses the subscription's own entitlement link. Its self link is attached to
                    // the order item further down.
                    return await partnerClient.CrestEntitlementsCollection.GetByLink(subscription.Links.Entitlement);
                }).Result;

                var order = Task.Run(async () =>
                {
                    return await partnerClient.CrestOrderCollection.GetByLink(subscription.Links.Order);
                }).Result;

                // An order with no items ends the method with null before anything is sent. The
                // finally block still logs the end.
                if (!order.GetOrderItems().Any())
                {
                    return null;
                }

                // Uses an invariant-culture, case-insensitive match. First throws if the order has
                // items but none of them has this offer URL.
                var orderItem = order.GetOrderItems()
                    .First(i => i.OfferUri.Equals(offer.OfferUrl,
                            StringComparison.InvariantCultureIgnoreCase));

                // Replaces any existing entitlement references with exactly one, the entitlement
                // fetched for this subscription.
                orderItem.ReferenceEntitlementUris = new List<string>()
                    {
                        entitlement.Links.Self.Href
                    };

                orderItem.Quantity = quantity;
                // Clears the order and then re-adds the item, so the order holds only the edited
                // item with its new quantity.
                order.ClearOrderItems();
                order.AddOrderItem(orderItem);

                // The rebuilt order is sent only for DontChangeState. The two suspension branches
                // post the subscription and do not send the order.
                if (subscriptionAction == SubscriptionStateAction.DontChangeState)
                {
                    //update quantity
                    var order2 = Task.Run(async () =>
                    {
                        return await partnerClient.CrestOrderCollection.UpdateAsync(order);
                    }).Result;
                }

                if (subscriptionAction == SubscriptionStateAction.AddSuspension)
                {
                    // Sets the state and clears the suspension reason on the local subscription
                    // object before posting it to the add-suspension action.
                    subscription.State = MosSubscriptionState.Suspended;
                    subscription.SuspensionReason = SuspensionReason.None.ToString();
                    var crestSubscription = Task.Run(async () =>
                    {
                        return await partnerClient.CrestSubscriptionCollection.PostAsync(subscription, "add-suspension");
                    }).Result;
                }
                else if (subscriptionAction == SubscriptionStateAction.RemoveSuspension)
                {
                    subscription.State = MosSubscriptionState.Active;
                    subscription.SuspensionReason = SuspensionReason.None.ToString();
                    var crestSubscription = Task.Run(async () =>
                    {
                        return await partnerClient.CrestSubscriptionCollection.PostAsync(subscription, "remove-suspension");
                    }).Result;
                    return crestSubscription.Id;
                }

                Log.WriteWarning($"{nameof(UpdateOfferLicenseQuantity)} finished");

            }
            catch (Exception ex)
            {
                Log.WriteError($"{nameof(UpdateOfferLicenseQuantity)}", ex);
                // The failure is rethrown after logging, so callers see an exception rather than a
                // null return.
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd($"{nameof(UpdateOfferLicenseQuantity)}");
            }

            // Reached after DontChangeState, after AddSuspension, and for any other action value.
            return null;
        }

        /// <summary>
        /// Missing partner credentials come back as errors on the result. Connection errors also
        /// come back this way. Errors from the contract command itself are thrown.
        /// </summary>
        public O365ContractsResult GetResellerContracts()
        {
            Log.WriteStart($"{nameof(GetResellerContracts)}");

            var result = new O365ContractsResult { IsSuccess = true };

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.AddError("Office 365 partner user name is not set");
                return result;
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.AddError("Office 365 partner password is not set");
                return result;
            }

            // Declared outside the try so that finally can pass it to CloseRunspace. It is still
            // null there if OpenRunspace threw.
            Runspace runspace = null;

            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors,
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret,
                    ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

                // Copies the connection errors into the result. If any were added, the method
                // returns early, and finally still closes the runspace.
                AddErrors(result, errors);
                if (!result.IsSuccess)
                {
                    return result;
                }

                Command cmd = new Command("Get-MsolPartnerContract");
                // Adds "All" as a switch parameter with no value, so every partner contract is
                // listed.
                cmd.Parameters.Add("All");
                var psContracts = _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);

                // Joins the command errors with semicolons into one exception. The catch logs it
                // and rethrows it.
                if (errors.Any())
                    throw new Exception(string.Join(";", errors));

                if (result.IsSuccess)
                    result.Value = psContracts.Select(Convert).ToList();

                return result;
            }
            catch (Exception e)
            {
                Log.WriteError(e);
                throw Throw(e);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd($"{nameof(GetResellerContracts)}");
            }
        }

        /// <summary>
        /// Resolves the user through Graph by object id and principal name first. Remove-MsolUser
        /// then receives the principal name from Graph rather than the caller's value.
        /// </summary>
        public IntResult RemoveO365User(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId)
        {
            Log.WriteStart("RemoveO365User");

            Runspace runspace = null;
            var result = new IntResult { IsSuccess = true };

            if (string.IsNullOrEmpty(userPrincipalName))
            {
                // The exception is created only for its message and is never thrown. An empty
                // principal name gives a result holding that message.
                result.AddError(new NullReferenceException(nameof(userPrincipalName)).Message);
                return result;
            }

            try
            {
                var user = GetGraphApiClient(settings).GetUserByObjectId(azureObjectId, userPrincipalName);

                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors,
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret,
                    ApiAuthRefreshToken, UseRefreshTokenForApiAuth);

               
                    var cmd = new Command("Remove-MsolUser");
                    cmd.Parameters.Add("UserPrincipalName", user.UserPrincipalName);
                    // TenantId.Value throws if the settings carry no tenant id. The catch handles
                    // that like any other failure.
                    cmd.Parameters.Add("TenantId", settings.TenantId.Value);
                    // Force is passed as true so the cmdlet runs without waiting for a
                    // confirmation prompt.
                    cmd.Parameters.Add("Force", true);

                    _runspaceHelper.ExecuteShellCommand(runspace, cmd, false, out errors);

                    if (errors.Any())
                    {
                        // Command errors are joined with CRLF into a single exception message.
                        throw new Exception(string.Join("\r\n", errors.ToArray()));
                    }
                
                return result;

            }
            catch (Exception ex)
            {
                Log.WriteError("RemoveO365User", ex);
                // The error is recorded on the result, but that result is never returned because
                // the exception is rethrown.
                result.AddError("", ex);
                throw Throw(ex);
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("RemoveO365User");
            }
        }

        /// <summary>
        /// Unlike its neighbours, this method never rethrows. A Graph failure is logged and
        /// returned as an error on the result.
        /// </summary>
        public ResultObject SetO365UserPassword(OrganizationO365Settings settings, string userPrincipalName, string password, string azureObjectId)
        {
            Log.WriteStart("SetO365UserPassword");
            // Only the principal name is logged. The password is not written to the log.
            Log.WriteInfo($"userPrincipalName: {userPrincipalName}");

            var result = new IntResult { IsSuccess = true };
            
            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.AddError("Office 365 partner user name is not set");
                return result;
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.AddError("Office 365 partner password is not set");
                return result;
            }

            if (string.IsNullOrEmpty(userPrincipalName))
            {
                result.AddError(new NullReferenceException(nameof(userPrincipalName)).Message);
                return result;
            }

            try
            {
                // Graph handles the actual password change. The object id is passed along with the
                // principal name to identify the user.
                GetGraphApiClient(settings).SetUserPassword(userPrincipalName, password, azureObjectId);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                result.AddError("", ex);
            }
            finally
            {
                Log.WriteEnd("SetO365UserPassword");
            }
            return result;
        }

        /// <summary>
        /// Logs under the SetO365UserPassword label, so log entries from this method and from the
        /// password method share one name. Failures are rethrown, not only recorded.
        /// </summary>
        public ResultObject SetO365UserEnabling(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, bool isEnable)
        {
            Log.WriteStart("SetO365UserPassword");
            Log.WriteInfo($"userPrincipalName: {userPrincipalName}");

            var result = new IntResult { IsSuccess = true };

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.AddError("Office 365 partner user name is not set");
                return result;
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.AddError("Office 365 partner password is not set");
                return result;
            }

            if (string.IsNullOrEmpty(userPrincipalName))
            {
                result.AddError(new NullReferenceException(nameof(userPrincipalName)).Message);
                return result;
            }

            try
            {
                GetGraphApiClient(settings).SetUserEnabling(userPrincipalName, azureObjectId, isEnable);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                result.AddError("", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SetO365UserPassword");
            }
            return result;
        }

        /// <summary>
        /// Reads every Azure AD user page by page and collects the users that match no database
        /// user. When asked, it deletes those users. It can also sync immutable ids, and it returns
        /// the remaining Azure users as ExchangeAccount objects.
        /// </summary>
        public SynchronizeO365UsersResult SynchronizeO365Users(OrganizationO365Settings settings, OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers)
        {
            Log.WriteStart("SynchronizeO365Users");

             var result = new SynchronizeO365UsersResult
            {
                Result = new Base.ResultObjects.IntResult { IsSuccess = true },
                UsersList = new ExchangeAccount[0]
            };

            var allAzureUsers = new List<IUser>();
            // A null database list becomes empty. Every Azure user is then unmatched, so with
            // deleteUnmatchedUsers set, every user outside ".onmicrosoft.com" is deleted.
            o365DbUsers = o365DbUsers ?? new OrganizationUser[0];

            // The credential checks return the result with an error before any Graph call is made.
            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.Result.AddError("Office 365 partner user name is not set");
                return result;
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.Result.AddError("Office 365 partner password is not set");
                return result;
            }

            try
            {
                var graph = GetGraphApiClient(settings);

                List<IUser> usersToDelete = new List<IUser>();

                //get all users from AAD
                var pagedList = graph.GetUsersPaged();

                foreach (var collection in pagedList)
                {
                    foreach (var user in collection)
                    {
                        // A user counts as matched if either the object id or the principal name
                        // agrees, ignoring case. For example, a database row with a different
                        // object id but the same principal name still protects the Azure user.
                        if (!o365DbUsers.Any(x => user.ObjectId.EqualsCI(x.AzureObjectId) || x.UserPrincipalName.EqualsCI(user.UserPrincipalName)))
                        {
                            usersToDelete.Add(user);
                        }

                        // Every Azure user, matched or not, goes into the list that is returned.
                        // Deleted users are taken out below.
                        allAzureUsers.Add(user);
                    }
                }

                if (deleteUnmatchedUsers)
                {
                    usersToDelete = usersToDelete.Where(x => !x.UserPrincipalName.EndsWith(".onmicrosoft.com")).ToList();

                    foreach (var user in usersToDelete)
                    {

                        // The user is removed from the returned list before the delete runs. If
                        // DeleteAsync throws, the whole method throws and returns no list.
                        allAzureUsers.Remove(user);

                        // Waits for each delete before starting the next, so users are deleted one
                        // at a time.
                        Task.Run(async () =>
                        {
                            await user.DeleteAsync();
                        }).Wait();

                        // Each successful deletion adds one info message naming the removed
                        // principal name.
                        result.Result.InfoMessages.Add($@"'{user.UserPrincipalName}' removed from AAD");
                    }
                }

                if (settings.SyncImmutableId)
                {
                    foreach (var dbUser in o365DbUsers)
                    {
                        // Runs for every database user, not only for those matched in Azure AD.
                        SetImmutableId(graph, dbUser.UserPrincipalName, dbUser.AzureObjectId);
                    }
                }

                result.UsersList = allAzureUsers.Select(Convert).ToArray();

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                result.Result.AddError("SynchronizeO365Users", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("SynchronizeO365Users");
            }
        }

        /// <summary>
        /// Removes from usersToAdd each database user that already exists in Azure AD. A match is
        /// found by object id or principal name, using a case-insensitive invariant comparison.
        /// </summary>
        private static void RemoveAlreadyExistenO365Users(IEnumerable<OrganizationUser> o365DbUsers, IReadOnlyList<IUser> azureUsers, List<OrganizationUser> usersToAdd)
        {
            foreach (var dbUser in o365DbUsers)
            {
                if (azureUsers.Any(x => x.ObjectId.Equals(dbUser.AzureObjectId, StringComparison.InvariantCultureIgnoreCase) ||
                                        x.UserPrincipalName.Equals(dbUser.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    usersToAdd.Remove(dbUser);
                }
            }
        }

        /// <summary>
        /// Tries up to 11 times, with i running from 0 to 10, and sleeps 6 seconds after each miss.
        /// The worst case is about 66 seconds before it returns false. Exceptions from the lookup
        /// are swallowed and count as a miss.
        /// </summary>
        private static bool CheckUserAvailabilityByGraphApi(IGraphApiClient graphClient, IUser resultUser)
        {
            for (int i = 0; i <= 10; i++)
            {
                //check by graph api
                try
                {
                    if (graphClient.GetUserByObjectId(resultUser.ObjectId, resultUser.UserPrincipalName) != null)
                        return true;
                }
                catch (Exception)
                {
                }

                Thread.Sleep(6000);
            }

            return false;
        }

        /// <summary>
        /// Polls by principal name with the same 11 tries and 6-second waits. Here an exception
        /// from GetUser ends the polling and is rethrown. Missing credentials throw before the try,
        /// so no end entry is logged for them.
        /// </summary>
        public bool CheckO365UserAvailability(OrganizationO365Settings settings, string userPrincipalName)
        {
            Log.WriteStart("CheckUserAvailabilityByUserPrincipalName");

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                throw new Exception("Office 365 partner user name is not set");
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                throw new Exception("Office 365 partner password is not set");
            }

            try
            {
                var graph = GetGraphApiClient(settings);

                for (int i = 0; i <= 10; i++)
                {
                    //check by graph api
                    var resultUser = graph.GetUser(userPrincipalName);
                    if (resultUser != null)
                        return true;

                    // Sleeps only after a null result. A found user returns true immediately.
                    Thread.Sleep(6000);
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("CheckUserAvailabilityByUserPrincipalName");
            }
        }

        public List<ExchangeAccount> GetAllO365Users(OrganizationO365Settings settings)
        {
            Log.WriteStart("GetAllO365Users");

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                throw new Exception("Office 365 partner user name is not set");
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                throw new Exception("Office 365 partner password is not set");
            }

            try
            {
                var pagedList = GetGraphApiClient(settings).GetUsersPaged();
                // Flattens all pages into one sequence and converts each user to an
                // ExchangeAccount.
                return pagedList.SelectMany(x => x).Select(Convert).ToList();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetAllO365Users");
            }
        }
         public List<string> GetAllTenantUsers(string tenantId)
        {
            // Skips logging and credential checks. new Guid throws a FormatException when tenantId
            // is not a valid GUID string.
            return PartnerCenterApiClientCustomers.Value.GetUsers(new Guid(tenantId));
        }

        public List<OrganizationUser> GetAllO365OrgUsers(OrganizationO365Settings settings)
        {
            Log.WriteStart("GetAllO365OrgUsers");

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                throw new Exception("Office 365 partner user name is not set");
            }

            if (string.IsNullOrEmpty(PartnerPassword))
            {
                throw new Exception("Office 365 partner password is not set");
            }

            try
            {
                var pagedList = GetGraphApiClient(settings).GetUsersPaged();
                // Same paging as GetAllO365Users, but converts each user to an OrganizationUser
                // through ConvertToUser.
                return pagedList.SelectMany(x => x).Select(ConvertToUser).ToList();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetAllO365OrgUsers");
            }
        }

        public O365UserRoles GetO365UserRoles(OrganizationO365Settings settings, string userPrincipalName, string azureObjectId)
        {
            // Passes its arguments straight to GetO365UserRolesInternal, with no logging or
            // credential checks here.
            return GetO365UserRolesInternal(settings, userPrincipalName, azureObjectId);
        }

        #endregion
    }
}
