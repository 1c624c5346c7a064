/*
 * Handles the Office 365 side of an organization: cloud group membership and sync, offer-reference
 * lists, re-creating users, pushing passwords, API client credentials and tenant cleanup. Most
 * operations follow one pattern. They open a task with StartResultTask, load the organization by
 * itemId, resolve the provider through GetMicrosoftOnlineServices for the package's service id,
 * call it, then record local state through _dataProvider. Errors are added to the result and
 * written to the task log. The finally block closes the task, passing the result only when it
 * failed. The offer-reference read and the three count methods skip the task entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common;
using TalleRex.Core.Common.ExchangeServer;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Office365.Directory;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Shared;
using TalleRex.Core.Common.Utils;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EntDbDataAccess;
using TalleRex.EnterpriseServer.BaseImplementation;
using TalleRex.EntTaskManager;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
    {
        // Security groups
        #region Groups

        public ResultObject RemoveUserFromGroup(int itemId, string groupAccountName, int accountId)
        {
            // Only accounts flagged IsO365Account go on to the id-based overload. An unknown name
            // and a non-O365 group give the same error, and neither opens a task.
            OrganizationUser o365Group = _organizationController.Value.GetAccountByAccountName(itemId, groupAccountName);
            if (o365Group != null && o365Group.IsO365Account)
                return RemoveUserFromGroup(itemId, o365Group.AccountId, accountId);
            var res = new ResultObject();
            res.AddError("Group is not o365 group", null);
            return res;

        }



        /// <summary>
        /// Loads the group settings, the member account and the tenant settings, then asks the
        /// provider to drop the member from the cloud group; no local record is changed here.
        /// </summary>
        public ResultObject RemoveUserFromGroup(int itemId, int groupAccountId, int accountId)
        {
            // Opened before anything else so that every exit, including the early return below,
            // goes through finally and closes the task.
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REMOVE_USER_FROM_GROUP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);

                if (org == null)
                {
                    result.IsSuccess = false;
                    // IsSuccess is cleared explicitly so the finally block takes the failure
                    // branch and hands this error to the task.
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var secGroup = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false, true);
                var addedAccount = _exchangeServerController.Value.GetAccount(itemId, accountId, loadAddressBookPolicy: true);
                var o365settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // The service id is passed on without checking; SyncGroupWithO365 and
                // DeleteUnmatchedO365Groups instead do nothing when it is not positive.
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                mos.RemoveUserFromO365Group(o365settings, secGroup, addedAccount);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_USER_FROM_GROUP", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Failed results are handed over so their errors attach to the task; a successful
                // run closes with no payload.
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }



        /// <summary>
        /// Same name-to-id resolution as RemoveUserFromGroup: only O365-flagged groups are
        /// forwarded, and any other lookup yields an error without a task.
        /// </summary>
        public ResultObject AddUserToGroup(int itemId, string groupAccountName, int accountId)
        {
            OrganizationUser o365Group = _organizationController.Value.GetAccountByAccountName(itemId, groupAccountName);
            if (o365Group != null && o365Group.IsO365Account)
                return AddUserToGroup(itemId, o365Group.AccountId, accountId);
            var res = new ResultObject();
            res.AddError("Group is not o365 group", null);
            return res;
        }



        /// <summary>
        /// Mirror of the removal overload: gathers the same three inputs and asks the provider to
        /// add the member to the cloud group, with no local update.
        /// </summary>
        public ResultObject AddUserToGroup(int itemId, int groupAccountId, int accountId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_USER_TO_GROUP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var secGroup = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false, true);
                var addedAccount = _exchangeServerController.Value.GetAccount(itemId, accountId, loadAddressBookPolicy: true);

                var o365settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                mos.AddUserToO365Group(o365settings, secGroup, addedAccount);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_USER_TO_GROUP", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }



        /// <summary>
        /// Checks the cloud group quota, sends the group and its O365 members to the provider, then
        /// updates the local sync flag, O365 status and stored Azure object id from the provider's
        /// answer.
        /// </summary>
        public ResultObject SyncGroupWithO365(int itemId, int accountId, List<ExchangeAccount> usersToDelete, bool onlyChecking = false)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_GROUP_WITH_O365");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var orgStats = _organizationController.Value.OrganizationStatisticsSelectively(itemId, true);
                // A negative allocation skips the limit, since the check needs AllocatedO365Groups
                // above -1: allocated 10 with 10 in use is rejected, allocated -1 never is. A
                // fresh ResultObject is returned rather than result, so this error code is not
                // attached to the task when finally closes it.
                if (orgStats.AllocatedO365Groups > -1 && orgStats.O365Groups >= orgStats.AllocatedO365Groups)
                    return new ResultObject { IsSuccess = false, ErrorCodes = new List<string>(new[] { TalleRex.Core.Common.Shared.BusinessErrorCodes.ERROR_O365_GROUPS_LIMIT_EXCEEDED }) }; ;

                var secGroup = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, accountId, false, true);
                // Members without the O365 flag are left out of the sync entirely.
                var groupMembers = secGroup.MembersAccounts.Where(x => x.IsO365Account).ToArray();

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // The hub and Exchange groups service ids are only used below, to decide whether
                // the group's O365 status flag is set.
                var o365Hub = _packageController.Value.GetPackageServiceId(org.PackageId, Constants.ResourceGroups.O365Hub);

                var groupServiceId = _packageController.Value.GetPackageServiceId(org.PackageId, Constants.ResourceGroups.ExchangeGroups);

                var mosServiceId = _packageController.Value.GetPackageServiceId(org.PackageId, Constants.ResourceGroups.MicrosoftOnlineServices);

                // does not support bunch of services from one resource group
                var hasMosService = mosServiceId > 0;

                // Without a MOS service, settings or a tenant id, the method returns a success
                // result having changed nothing.
                if (hasMosService && o365Settings != null)
                {
                    if (o365Settings.TenantId.HasValue)
                    {
                        // usersToDelete must not be null: ToArray on null throws here and becomes
                        // the task error.
                        var syncResult = GetMicrosoftOnlineServices(mosServiceId).SyncGroupWithO365(o365Settings, secGroup, groupMembers, usersToDelete.ToArray(), false, onlyChecking);
                        result.InfoMessages.AddRange(syncResult.ResultMessages);

                        // The group is marked synced locally even when onlyChecking is true.
                        _dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, accountId, true);

                        // Set only when no hub is configured or groups live on a different service
                        // than the hub, and the provider returned no object id. Hub 0, groups 5,
                        // null id: the flag is set. Hub 5, groups 5: never.
                        if ((o365Hub == 0 || groupServiceId != o365Hub) && syncResult.AzureObjectId == null)
                            _dataProvider.Value.UpdateExchangeAccountO365Status(accountId, true);

                        // Check-only runs never touch the stored object id, and real runs write it
                        // only when it changed.
                        if (!onlyChecking && secGroup.AzureObjectId != syncResult.AzureObjectId)
                            _dataProvider.Value.UpdateExchangeAccountAzureObjectId(accountId, syncResult.AzureObjectId);
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_GROUP_WITH_O365", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }



        /// <summary>
        /// Removes the group from the cloud, then clears the local sync flag. The flag is cleared
        /// only if the provider call did not throw.
        /// </summary>
        public ResultObject UnSyncGroupWithO365(int itemId, int accountId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UNSYNC_GROUP_WITH_O365");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                var secGroup = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, accountId, false, true);
                mos.UnSyncGroupWithO365(o365Settings, secGroup);

                _dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, accountId, false);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_UNSYNC_GROUP_WITH_O365", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }



        /// <summary>
        /// Finds cloud security groups with no local counterpart and unsyncs each of them. It runs
        /// only when the package has a MOS service and the tenant id is set.
        /// </summary>
        public ResultObject DeleteUnmatchedO365Groups(int itemId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_UNMATCHED_O365_GROUPS");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var mosServiceId = GetMosServiceId(org.PackageId);

                // does not support bunch of services from one resource group
                var hasMosService = mosServiceId > 0;

                if (hasMosService && o365Settings != null)
                {
                    if (o365Settings.TenantId.HasValue)
                    {
                        var mos = GetMicrosoftOnlineServices(mosServiceId);
                        var sgList = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.SecurityGroup);
                        var o365SgList = mos.GetO365SecurityGroups(o365Settings);
                        // Matching is by UserPrincipalName, ignoring case under the current
                        // culture. A local "Sales@x" keeps a cloud "sales@x", while a cloud
                        // "old@x" with no local match is unsynced. An exception from one unsync
                        // stops the loop, leaving later groups in place.
                        foreach (var o365Sg in o365SgList.Where(x => !sgList.Any(s => string.Equals(s.UserPrincipalName, x.UserPrincipalName, StringComparison.CurrentCultureIgnoreCase))).ToList())
                            mos.UnSyncGroupWithO365(o365Settings, o365Sg);
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_UNMATCHED_O365_GROUPS", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }
        #endregion



        /// <summary>
        /// Reads the stored references for the parent offer and maps the returned data set to a
        /// list; no task is opened.
        /// </summary>
        public List<Office365OfferReference> GetOfferReferences(string parentOfferId)
        {
             return ObjectUtils.CreateListFromDataSet<Office365OfferReference>(_dataProvider.Value.GetO365OfferReferences(parentOfferId));
        }

        /// <summary>
        /// Replaces the whole reference list: all existing rows for ParentOfferId are deleted, then
        /// each given id is inserted as its own row. An empty list clears them all. Duplicates are
        /// inserted as given. A failure mid-loop leaves the deletions plus the inserts made so far.
        /// </summary>
        public ResultObject AddOfferReferences(string ParentOfferId, List<string> references)
        {
            // The task is typed IntResult but returned as a ResultObject; Value is never set.
            var result = _taskManager.Value.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "ADD_O365_REFERENCES");

            try
            {
                _dataProvider.Value.DeleteO365OfferReferences(ParentOfferId);

                foreach (string reference in references)
                {
                    _dataProvider.Value.AddO365OfferReference(new Office365OfferReference { OfferId = reference, ParentOfferId = ParentOfferId });
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_O365_REFERENCES", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }
        #region Users

        /// <summary>
        /// Creates the account again in the tenant under its existing UPN and object id. On success
        /// it stores the new object id, syncs licenses, marks the password as synced and flags the
        /// account as synced.
        /// </summary>
        public IntResult RecreateO365Account(int itemId, int accountId)
        {
            var result = _taskManager.Value.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "RECREATE_O365_ACCOUNT");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var account = GetAccount(itemId, accountId);
                // Resolved only when the account has a manager; otherwise null flows through the
                // ?. operators into the provider call.
                var manager = account.Manager == null ? null : _exchangeServerController.Value.GetAccount(itemId, account.Manager.AccountId, loadAddressBookPolicy: true);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // A negative value from IsAccountUseO365Domain is returned as result.Value with no
                // error added, so callers must inspect Value rather than IsSuccess alone.
                var accountTenantHasNoValidDomain = IsAccountUseO365Domain(itemId, account.UserPrincipalName);
                if (accountTenantHasNoValidDomain < 0)
                {
                    result.Value = accountTenantHasNoValidDomain;
                    return result;
                }

                var resultC = mos.CreateO365User(o365Settings, account.UserPrincipalName, account.AzureObjectId, org.DistinguishedName, manager?.UserPrincipalName, manager?.AzureObjectId, false);
                // The task's result object is replaced by the provider's. Its Value, not
                // accountId, is what the license sync and password status update receive, while
                // the last two updates use accountId.
                result = resultC.Result;
                if (result.IsSuccess)
                {
                    _dataProvider.Value.UpdateExchangeAccountAzureObjectId(accountId, resultC.AzureObjectId);
                    _office365LicensesController.Value.SyncUserO365Licenses(itemId, result.Value, false);

                    _dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, result.Value, true);

                    _dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                    // After a successful re-creation the account's O365 status flag is cleared.
                    _dataProvider.Value.UpdateExchangeAccountO365Status(accountId, false);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_RECREATE_O365_ACCOUNT", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }



        /// <summary>
        /// Pushes a new password to the cloud user and records that it is synced.
        /// </summary>
        public ResultObject SetO365UserPassword(int itemId, int accountId, string password)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_PASSWROD_WITH_O365");
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var account = GetAccount(itemId, accountId);

                // Non-O365 accounts return the untouched task result, counted as success.
                if (!account.IsO365Account)
                    return result;

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // Only an explicit SyncPasswords off stops the push; missing settings still go on
                // to the provider call.
                if (o365Settings != null && !o365Settings.SyncPasswords)
                    return result;

                // The provider's result replaces the task result, so its success decides whether
                // the local synced flag is set.
                result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).SetO365UserPassword(o365Settings, account.UserPrincipalName, password, account.AzureObjectId);

                if (result.IsSuccess)
                    _dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
            }
            catch (Exception ex)
            {
                // Every exception is logged. Only those whose message contains "odata.error"
                // become result errors; all others are rethrown, after finally has closed the
                // task.
                _taskManager.Value.WriteError(ex);
                if (ex.Message.Contains("odata.error")) result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_PASSWROD_WITH_O365", ex);
                else throw;
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        #endregion



        /// <summary>
        /// o365Settings is used without a null check; if it is missing, the resulting
        /// NullReferenceException lands in the catch and becomes the task error.
        /// </summary>
        public O365ApiClientCredentialResult GetO365ApiClientCredential(int itemId)
        {
            var result = _taskManager.Value.StartResultTask<O365ApiClientCredentialResult>("MICROSOFT_ONLINE_SERVICES", "GET_O365_API_CLIENT_CREDENTIAL");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // The provider's result replaces the task result and is returned as is.
                result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).GetO365ApiClientCredential(o365Settings.TenantId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_GET_O365_API_CLIENT_CREDENTIAL", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }



        /// <summary>
        /// Gets a new client secret from the provider, with retries, and saves it into the
        /// organization's O365 settings. It then retries assigning the required roles so the new
        /// secret carries them.
        /// </summary>
        public ResultObject RegenerateO365ApiClientCredential(int itemId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REGENERATE_O365_API_CLIENT_CREDENTIAL");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // Both retry loops allow five attempts with 5000 passed as the delay argument.
                // Returning true from the lambda ends the loop, and false asks for another try.
                const int attemptMaxNumber = 5;

                var psResult = new StringResultObject();

                Utils.RunActionWithAttempts(attemptMaxNumber, 5000, (attemptNumber) =>
                {
                    try
                    {
                        // psResult is captured, so a call that does not throw replaces it. A
                        // failed result that comes back without throwing is not retried.
                        psResult = mos.RegenerateO365ApiClientCredential(o365Settings.TenantId);

                        return true;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.Write($"RegenerateO365ApiClientCredential. FailAttempt={attemptNumber}");
                        if (attemptNumber >= attemptMaxNumber)
                        {
                            _taskManager.Value.WriteError(ex);
                            // The error is recorded only on the final attempt; earlier failures
                            // just write a log line.
                            psResult.AddError(string.Empty, ex);
                        }

                        return false;
                    }
                });

                // psResult is returned in place of the task result, so its error does not reach
                // the task when finally closes it.
                if (!psResult.IsSuccess)
                    return psResult;

                o365Settings.ClientSecret = psResult.Value;

                // The secret is saved before roles are assigned; a role failure below does not
                // undo it.
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);

                //include to the new secret all permissions
                Utils.RunActionWithAttempts(attemptMaxNumber, 5000, (attemptNumber) =>
                {
                    try
                    {
                        _azureSubscriptionsController.Value.AssignRequiredRolesIfNotExists(
                            itemId, 
                            onlyWithFix: false);                        

                        return true;
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.Write($"AssignRequiredRolesIfNotExists. FailAttempt={attemptNumber}");
                        if (attemptNumber >= attemptMaxNumber)
                        {
                            // Role assignment failures are only logged, and the method still
                            // reports success.
                            _taskManager.Value.WriteError(ex);
                        }

                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REGENERATE_O365_API_CLIENT_CREDENTIAL", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Asks the provider to register a new API client for the tenant and returns the provider's
        /// result as the task result. Missing settings throw into the catch.
        /// </summary>
        public O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId)
        {
            var result = _taskManager.Value.StartResultTask<O365RegisterNewApiClientResult>("MICROSOFT_ONLINE_SERVICES", "REGISTER_NEW_API_CLIENT");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).O365RegisterNewApiClient(o365Settings.TenantId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REGISTER_NEW_API_CLIENT", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Thin pass-throughs to the data provider with no task or organization check.
        /// </summary>
        public int GetOrganizationO365DomainsCount(int itemId)
            => _dataProvider.Value.GetOrganizationO365DomainsCount(itemId);

        public int GetOrganizationO365UsersCount(int itemId)
            => _dataProvider.Value.GetOrganizationO365UsersCount(itemId);

        public int GetOrganizationO365GroupsCount(int itemId)
            => _dataProvider.Value.GetOrganizationO365GroupsCount(itemId);

        /// <summary>
        /// Tears down the tenant link in order. It suspends Azure subscriptions when required,
        /// turns off sync for each O365 user, removes each O365 domain, and optionally deletes the
        /// partner relationship. An exception stops the later steps, while earlier steps stay done.
        /// </summary>
        public ResultObject CleanUpO365(int itemId, bool leaveUsersInO365, bool removePartnerRelationship)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CLEAN_UP");

            try
            {
                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                // Suspension needs an offer id, checked null-safely through the ?. chain, and an
                // indirect partner type for the effective user. Missing settings skip it.
                if (!string.IsNullOrEmpty(o365Settings?.OrganizationAzureSettings?.OfferId)
                    && new AzurePolicyParameters(
                            _securityContext.Value.User.EffectiveUserId,
                            _userController.Value).PartnerType == CloudSolutionPartnerType.Indirect)
                {
                    //suspend azure subscriptions
                    _azureSubscriptionsController.Value.SuspendAzureSubscription(itemId);
                }

                // remove users from the MPS
                var users = _organizationController.Value.GetOrganizationO365Users(itemId);
                // leaveUsersInO365 is forwarded to each per-user call.
                foreach (var user in users)
                    _office365SyncController.Value.SetUserSynchronizationWithO365(itemId, user.AccountId, false, leaveUsersInO365);

                // delete domains from o365
                var domains = _organizationController.Value.GetOrganizationO365Domains(itemId);
                // Any value RemoveO365Domain returns is not inspected; only an exception stops the
                // loop.
                foreach (var domain in domains)
                    RemoveO365Domain(itemId, domain.DomainId);

                if (removePartnerRelationship)
                {
                    // The service id is read straight from the package here, and deletion needs
                    // both a positive id and a tenant id.
                    var mosServiceId = _packageController.Value.GetPackageServiceId(org.PackageId, Constants.ResourceGroups.MicrosoftOnlineServices);
                    if (mosServiceId > 0)
                    {
                        var mos = GetMicrosoftOnlineServices(mosServiceId);

                        if (o365Settings != null)
                            if (o365Settings.TenantId.HasValue)
                                mos.DeletePartnerCustomerRelationship(o365Settings.TenantId.Value);
                    }
                }

            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }
    }
}
