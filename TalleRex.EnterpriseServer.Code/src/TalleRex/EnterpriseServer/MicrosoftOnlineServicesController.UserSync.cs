/*
 * Keeps user accounts consistent between the local directory and Azure AD / Office 365 in both
 * directions. Changed users from each side are matched by UserPrincipalName and split into two
 * work lists, and a user changed on both sides goes only to the side that has priority. Local
 * attribute values are pushed to Azure AD, and the differences are reported as messages compared
 * field by field; Azure AD values are written back through OrganizationController. The public
 * operations run inside TaskManager tasks that are started first and completed in a finally block.
 * Local O365 accounts are reconciled against the service's user list, and that step marks missing
 * users, trims or suspends subscriptions, clears licenses and rewrites stored object IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController
    {
        /// <summary>
        /// Prepare users lists for syncing from two directories.
        /// </summary>
        /// <param name="itemId">Organization item ID.</param>
        /// <param name="aadUsersPriority">True if priority is AzureAD directory (ADD).</param>
        /// <param name="usersSyncResult">Data, which contains information about last synchronization with Azure.</param>
        /// <param name="mos">Microsoft Office 365 API.</param>
        /// <param name="settings">Organization O365 settings.</param>
        /// <param name="aadUsersForSync">AzureAD users which needs to sync.</param>
        /// <param name="adUsersForSync">ActiveDirectory users which needs to sync.</param>
        /// <param name="deltaLink">Azure result link for continuation.</param>
        private static void PrepareUsersListsForSyncing(int itemId, bool aadUsersPriority, AzureUsersSyncResult usersSyncResult,
            IMicrosoftOnlineServicesContract mos, OrganizationO365Settings settings, out IEnumerable<User> aadUsersForSync,
            out List<OrganizationUserWhenChanged> adUsersForSync, out string deltaLink)
        {
            // usersSyncResult is null on a first sync, so no delta token is sent and
            // timeOfLastSync falls back to DateTime.MinValue. With that value, every AD user that
            // has a WhenChanged value counts as changed.
            var lastSkipToken = usersSyncResult?.DeltaUrl;
            var timeOfLastSync = usersSyncResult?.TimeOfLastSync ?? DateTime.MinValue;

            // TenantId.Value throws InvalidOperationException when TenantId has no value, so
            // callers must check it first. The returned delta link goes back through the out
            // parameter so the next sync can continue from it.
            var usersResult = mos.GetAADUsers(settings.TenantId.Value, lastSkipToken);
            deltaLink = usersResult.DeltaLink;
            
            // Entries flagged Removed by the delta query are dropped, so deletions are not
            // propagated by this sync.
            var newAadUsers = usersResult.Users.Where(user => user.Removed == false).ToList();
            
            // AD users without a WhenChanged value are never selected, whatever the time of the
            // last sync.
            var newAdUsers = OrganizationController
                .GetOrganizationUsersWhenChanged(itemId)
                .Where(user => user.WhenChanged.HasValue && user.WhenChanged.Value >= timeOfLastSync)
                .ToList();

            // Users changed only on the AAD side. Matching between the two lists is by
            // UserPrincipalName through EqualsCI, and the nested scans compare every AAD user with
            // every AD user.
            aadUsersForSync = newAadUsers
                .Where(aadUser => newAdUsers.All(adUser => !aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName)))
                .ToList();

            // make a copy of all users not existed in the first list
            adUsersForSync = newAdUsers.Where(adUser => newAadUsers.All(aadUser => !aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName))).ToList();

            // these users existed in both directories
            var concurrentUpns = newAadUsers
                .Where(aadUser => newAdUsers.Any(adUser => aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName)))
                .Select(user => user.UserPrincipalName.ToLower()).ToList();

            // Example: AAD changed {a, b} and AD changed {B, c} give aadUsersForSync {a},
            // adUsersForSync {c} and concurrentUpns {"b"}. With AAD priority, b joins the AAD list
            // and B's AD changes are not applied. Without it, B joins the AD list instead.
            if (aadUsersPriority)
            {
                aadUsersForSync = aadUsersForSync
                    .Union(newAadUsers.Where(user => concurrentUpns.Contains(user.UserPrincipalName.ToLower())))
                    .ToList();
            }
            else
            {
                adUsersForSync = adUsersForSync
                    .Union(newAdUsers.Where(user => concurrentUpns.Contains(user.UserPrincipalName.ToLower())))
                    .ToList();
            }
        }

        /// <summary>
        /// Update user information in AzureAD from ActiveDirectory.
        /// </summary>
        /// <param name="adUser">ActiveDirectory user for syncing.</param>
        /// <param name="mos">Microsoft Office 365 API.</param>
        /// <param name="settings">Organization O365 settings.</param>
        /// <param name="aadUsers">List of AzureAD users.</param>
        private static IEnumerable<string> UpdateAadUserAttributes(OrganizationUser adUser, IMicrosoftOnlineServicesContract mos,
            OrganizationO365Settings settings, IEnumerable<OrganizationUser> aadUsers)
        {
            // When there is no AAD counterpart, nothing is sent to the service and an empty
            // message list is returned.
            var aadUser = aadUsers.FirstOrDefault(u => u.UserPrincipalName.EqualsCI(adUser.UserPrincipalName));
            if (aadUser == null)
            {
                return new string[0];
            }

            TaskManager.Write($"AD -> AAD syncing attempt for '{adUser.UserPrincipalName}'");

            // Only the listed attributes are copied into a fresh object, so any other
            // OrganizationUser property reaches the service with its default value.
            var user = new OrganizationUser
            {
                UserPrincipalName = adUser.UserPrincipalName,
                DisplayName = adUser.DisplayName,
                FirstName = adUser.FirstName,
                LastName = adUser.LastName,
                Address = adUser.Address,
                City = adUser.City,
                State = adUser.State,
                Zip = adUser.Zip,
                Country = adUser.Country,
                JobTitle = adUser.JobTitle,
                Department = adUser.Department,
                Office = adUser.Office,
                BusinessPhone = adUser.BusinessPhone,
                Fax = adUser.Fax,
                MobilePhone = adUser.MobilePhone
            };
            // Both object-ID arguments are null and the final flag is false here.
            // UpdateO365UserAttributes instead passes the account's object IDs and
            // settings.SyncImmutableId.
            mos.SyncUserAttributesFromOrgUser(user, adUser.UserPrincipalName, null, adUser.Manager?.UserPrincipalName, null,
                settings, false);
            
            // add to synchronization result
            var result = GetAttributesChangeMessages(adUser, aadUser);

            // The change messages above compare against the aadUser snapshot taken before the
            // update, so they show the old AAD value and the new AD value. The enabled state is
            // sent only when the two Disabled flags differ.
            if (aadUser.Disabled != adUser.Disabled)
            {
                // Enabled is the negation of Disabled: a disabled AD user makes the call with
                // false.
                mos.SetO365UserEnabling(settings, aadUser.UserPrincipalName, aadUser.AzureObjectId, !adUser.Disabled);
                result.Add($"AAD user '{adUser.UserPrincipalName}' set Enabled = {!adUser.Disabled}");
            }

            return result;
        }

        /// <summary>
        /// Does nothing for accounts that are not O365 accounts. GetMicrosoftOnlineService supplies
        /// the organization settings through its out parameter, and those settings are used in the
        /// same call chain.
        /// </summary>
        public static void SetO365UserEnabling(int itemId, int accountId, bool enabled)
        {
            var account = ExchangeServerController.GetAccount(itemId, accountId, true);

            if (account.IsO365Account)
            {
                MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId)
                    .SetO365UserEnabling(settings, account.UserPrincipalName, account.AzureObjectId, enabled);
            }
        }

        /// <summary>
        /// Update attributes of Active Directory user from AzureAD directory.
        /// </summary>
        /// <param name="itemId">Organization item ID.</param>
        /// <param name="aadUser">AzureAD user for syncing.</param>
        /// <param name="adUser">ActiveDirectory user which will be syncing.</param>
        private static ResultObject UpdateAdUserAttributes(int itemId, User aadUser, ExchangeAccount adUser)
        {
            // The manager is resolved by looking up a local account whose account name equals the
            // AAD manager's UPN. If no account is found, managerUsername is null.
            var managerUsername = ExchangeServerController.GetAccountByAccountName(aadUser.ManagerUpn)?.AccountName;

            ResultObject result;

            // Of BusinessPhones only the first entry is used; when the collection is null, null is
            // passed for that field.
            OrganizationController.SetUserAzureSettings(
                itemId: itemId,
                accountId: adUser.AccountId,
                displayName: aadUser.DisplayName,
                firstName: aadUser.GivenName,
                lastName: aadUser.Surname,
                address: aadUser.StreetAddress,
                city: aadUser.City,
                state: aadUser.State,
                zip: aadUser.PostalCode,
                country: aadUser.Country,
                jobTitle: aadUser.JobTitle,
                department: aadUser.Department,
                office: aadUser.OfficeLocation,
                managerAccountName: managerUsername,
                businessPhone: aadUser.BusinessPhones?.FirstOrDefault(),
                fax: aadUser.FaxNumber,
                mobilePhone: aadUser.MobilePhone,
                result: out result);

            // The result object comes entirely from SetUserAzureSettings through its out
            // parameter.
            return result;
        }

        /// <summary>
        /// Get information about user's attributes changes.
        /// </summary>
        /// <param name="adUser">According Active Directory user.</param>
        /// <param name="aadUser">AzureAD user.</param>
        /// <returns>List of changes if they exist; empty list otherwise.</returns>
        private static List<string> GetAttributesChangeMessages(OrganizationUser adUser, OrganizationUser aadUser)
        {
            // All 14 listed attributes are compared with null treated as an empty string, so null
            // against "" is not a change. The comparison is ordinal and case-sensitive, so "Sales"
            // against "sales" adds a message. Manager and Disabled are not compared here.
            var result = new List<string>();

            if ((adUser.DisplayName ?? "") != (aadUser.DisplayName ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' DisplayName changed from '{aadUser.DisplayName}' to '{adUser.DisplayName}'");
            }

            if ((adUser.FirstName ?? "") != (aadUser.FirstName ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' FirstName changed from '{aadUser.FirstName}' to '{adUser.FirstName}'");
            }

            if ((adUser.LastName ?? "") != (aadUser.LastName ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' LastName changed from '{aadUser.LastName}' to '{adUser.LastName}'");
            }

            if ((adUser.Address ?? "") != (aadUser.Address ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' Address changed from '{aadUser.Address}' to '{adUser.Address}'");
            }

            if ((adUser.Office ?? "") != (aadUser.Office ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' Office changed from '{aadUser.Office}' to '{adUser.Office}'");
            }

            if ((adUser.City ?? "") != (aadUser.City ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' City changed from '{aadUser.City}' to '{adUser.City}'");
            }

            if ((adUser.State ?? "") != (aadUser.State ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' State changed from '{aadUser.State}' to '{adUser.State}'");
            }

            if ((adUser.Zip ?? "") != (aadUser.Zip ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' Zip changed from '{aadUser.Zip}' to '{adUser.Zip}'");
            }

            if ((adUser.Country ?? "") != (aadUser.Country ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' Country changed from '{aadUser.Country}' to '{adUser.Country}'");
            }

            if ((adUser.JobTitle ?? "") != (aadUser.JobTitle ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' JobTitle changed from '{aadUser.JobTitle}' to '{adUser.JobTitle}'");
            }

            if ((adUser.Department ?? "") != (aadUser.Department ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' Department changed from '{aadUser.Department}' to '{adUser.Department}'");
            }

            if ((adUser.BusinessPhone ?? "") != (aadUser.BusinessPhone ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' BusinessPhone changed from '{aadUser.BusinessPhone}' to '{adUser.BusinessPhone}'");
            }

            if ((adUser.Fax ?? "") != (aadUser.Fax ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' Fax changed from '{aadUser.Fax}' to '{adUser.Fax}'");
            }

            if ((adUser.MobilePhone ?? "") != (aadUser.MobilePhone ?? ""))
            {
                result.Add($"AAD User '{aadUser.UserPrincipalName}' MobilePhone changed from '{aadUser.MobilePhone}' to '{adUser.MobilePhone}'");
            }

            return result;
        }

        /// <summary>
        /// Synchronizes list of Office 365 users
        /// </summary>
        /// <param name="itemId">PackageItem id</param>
        /// <param name="deleteUnmatchedUsers">Whether to delete mismatching users</param>
        /// <returns>Synchronization result</returns>
        public static ResultObject SynchronizeO365Users(int itemId, bool deleteUnmatchedUsers)
        {
            // Every return below passes through the finally block, which completes this task. It
            // passes the result object only when IsSuccess is false.
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_O365_USERS");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);

                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var accounts = OrganizationController.GetOrganizationO365Users(itemId);

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);

                var mosId = GetMosServiceId(org.PackageId);

                // A missing service id, missing settings or missing tenant returns early without
                // adding any error.
                if (mosId == 0 || settings == null)
                {
                    return result;
                }

                if (!settings.TenantId.HasValue)
                {
                    return result;
                }

                var mos = GetMicrosoftOnlineServices(mosId);
                // The provider's result replaces the task's result object, and any error added
                // later in the catch goes onto this replacement.
                var users = mos.SynchronizeO365Users(settings, accounts.ToArray(), deleteUnmatchedUsers);
                result = users.Result;
                if (!result.IsSuccess)
                {
                    return result;
                }

                // Missing users are local accounts that match no returned user by AzureObjectId or
                // by UserPrincipalName, both compared ignoring case.
                var missingUsers = accounts.Where(d =>
                    users.UsersList.All(au => !au.AzureObjectId.Equals(d.AzureObjectId, StringComparison.InvariantCultureIgnoreCase)) &&
                    users.UsersList.All(au => !au.UserPrincipalName.Equals(d.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase))).ToList();

                // Every account is reset to false first, and only the missing ones are set back to
                // true below. Reversing the order would clear the flags just set.
                foreach (var acc in accounts)
                {
                    DataProvider.UpdateExchangeAccountO365Status(acc.AccountId, false);
                }

                if (missingUsers.Any())
                {
                    // Licenses and usage statistics are read once before the loop and are not
                    // refreshed between users.
                    var localLicenses = GetOrganizationO365Licenses(itemId, true).ToList();
                    var usageReport = GetO365LicenseStatistics(itemId, true);
                    foreach (var user in missingUsers)
                    {
                        DataProvider.UpdateExchangeAccountO365Status(user.AccountId, true);

                        result.InfoMessages.Add($"'{user.UserPrincipalName}' is missed in ADD and marked in Active Users List");

                        // Subscription quantities are adjusted only when the organization does not
                        // use full-quota subscriptions; otherwise only the licenses are removed.
                        if (!settings.FullQuotaSubscription)
                        {
                            var userLicenses = localLicenses.Where(l => l.AccountId == user.AccountId).ToList();
                            foreach (var license in userLicenses)
                            {
                                // A usage row matches when its OfferIdsChain equals the license's
                                // OfferId, ignoring case.
                                var usage = usageReport.Items.FirstOrDefault(s => s.OfferIdsChain.Equals(license.OfferId, StringComparison.OrdinalIgnoreCase));
                                // Seats are reduced only when the partner total exceeds the
                                // assigned count. Example: TotalPartner 5 with Assigned 3 lowers
                                // the quantity to 4. TotalPartner 1 with Assigned 0 suspends the
                                // subscription at quantity 1 instead of setting it to zero.
                                if (usage != null && usage.TotalPartner > usage.Assigned)
                                {
                                    if (usage.TotalPartner > 1)
                                    {
                                        mos.UpdateSubscriptionQuantity(settings, usage.Id, (usage.TotalPartner - 1));
                                        result.InfoMessages.Add($"'{usage.Name}' subscription qty decreased to {usage.TotalPartner - 1}");
                                    }
                                    else
                                    {
                                        mos.UpdateSubscriptionQuantity(
                                            settings: settings,
                                            subscriptionId: usage.Id,
                                            quantity: 1,
                                            action: SubscriptionStateAction.Suspend);
                                        result.InfoMessages.Add($"'{usage.Name}' subscription suspended");
                                    }
                                }
                            }

                            if (userLicenses.Any())
                            {
                                result.InfoMessages.Add($"'{user.UserPrincipalName}' local licenses info deleted");
                            }
                        }

                        // Local license records are removed for every missing user, whether or not
                        // quotas were adjusted.
                        DataProvider.RemoveAllO365UserLicenses(user.AccountId);
                    }
                }

                // Runs only when the provider call succeeded; earlier failures returned before
                // this point.
                RestoreAzureObjectIdValues(accounts, users.UsersList);
            }
            catch (Exception ex)
            {
                // The exception is recorded and not rethrown, so the caller receives the result
                // object with the error attached.
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_USERS", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// An Azure user matches a local user by object ID, by UPN, or by the local primary email
        /// equal to the Azure UPN, and the first match in array order wins. A null array leaves
        /// every user unchanged.
        /// </summary>
        private static void RestoreAzureObjectIdValues(List<OrganizationUser> users, ExchangeAccount[] azureUsers)
        {
            foreach (var user in users)
            {
                var azureUser = azureUsers != null
                    ? azureUsers.FirstOrDefault(au =>
                        (string.Equals(au.AzureObjectId, user.AzureObjectId, StringComparison.InvariantCultureIgnoreCase)) ||
                        (string.Equals(au.UserPrincipalName, user.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase)) ||
                        (string.Equals(au.UserPrincipalName, user.PrimaryEmailAddress, StringComparison.InvariantCultureIgnoreCase)))
                    : null;

                // The != comparison is case-sensitive, so an ID that differs only in case is also
                // rewritten, both in memory and in storage.
                if (azureUser != null && user.AzureObjectId != azureUser.AzureObjectId)
                {
                    user.AzureObjectId = azureUser.AzureObjectId;
                    UpdateExchangeAccountAzureObjectId(user.AccountId, user.AzureObjectId);
                }
            }
        }

        public static void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
        {
            DataProvider.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
        }

        /// <summary>
        /// Updates Office 365 user attributes
        /// </summary>
        /// <param name="accountId">Account for updating</param>
        /// <param name="itemId">Organization Id</param>
        /// <param name="orgUser">Organization user</param>
        /// <param name="managerAccountName">Manager account unique name</param>
        /// <returns>Execution log</returns>
        public static ResultObject UpdateO365UserAttributes(OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
        {
            // The finally block completes this task on every path, including the early return and
            // the rethrow in the catch.
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UPDATE_O365_USER_ATTRIBUTES");

            try
            {
                var org = OrganizationController.GetOrganization(itemId);

                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // The manager account is looked up only when a name is given; otherwise both
                // manager arguments below are null.
                var managerAccount = string.IsNullOrEmpty(managerAccountName)
                    ? null
                    : ExchangeServerController.GetAccountByAccountNameWoId(managerAccountName);

                var account = ExchangeServerController.GetAccount(itemId, accountId, true);

                // IsSuccess is set before the O365 check so that a non-O365 account returns as a
                // success without calling the service.
                result.IsSuccess = true;

                if (!account.IsO365Account)
                {
                    return result;
                }

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var service = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(service);

                mos.SyncUserAttributesFromOrgUser(orgUser, account.UserPrincipalName, account.AzureObjectId, managerAccount?.UserPrincipalName,
                    managerAccount?.AzureObjectId, settings, settings.SyncImmutableId);

                // The final result comes only from the password-expiry call; no result from the
                // attribute sync above is captured.
                result = mos.SetO365UserPasswordNeverExpireUsingObjectId(account.UserPrincipalName,
                    account.AzureObjectId, settings, orgUser.PasswordNeverExpires);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_O365_USER_ATTRIBUTES", ex);
                // Unlike SynchronizeO365Users, the exception is rethrown after being logged. The
                // finally block still completes the task with the failed result.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        public static void UpdateO365UserOffice(Organization org, ExchangeAccount user, string office)
        {
            // The whole update runs inside a task, and accounts that are not O365 accounts leave
            // it without any service call.
            TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_O365_USER_ATTRIBUTE_OFFICE", () =>
            {
                if (!user.IsO365Account)
                {
                    return;
                }

                TaskManager.WriteParameter("UserPrincipalName", user.UserPrincipalName);

                var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                var service = GetMosServiceId(org.PackageId);
                var mos = GetMicrosoftOnlineServices(service);
                mos.SyncUserOffice(settings, user.UserPrincipalName, user.AzureObjectId, office);
            });
        }
    }
}
