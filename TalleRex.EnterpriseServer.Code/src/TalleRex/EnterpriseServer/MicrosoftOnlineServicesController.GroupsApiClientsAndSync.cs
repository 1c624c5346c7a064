/*
 * Manages Microsoft Online Services work for one organization: security group sync and cleanup,
 * offer references, re-creating and password-syncing O365 accounts, API client credentials, tenant
 * cleanup, domain checks, and pulling Azure AD user attributes into local accounts. Most public
 * methods share one shape: they start a TaskManager result task, load the organization by itemId
 * and return early with an error if it is missing, then resolve the MOS service from the package
 * and call it. Local records are updated through DataProvider only after the remote call returns.
 * A finally block always completes the task, passing the result only when it failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.O365ServicePlanToSkuMapping;
using TalleRex.EnterpriseServer.Code.Security;
using TalleRex.EnterpriseServer.Code.SystemLibrary;
using TalleRex.MicrosoftOnline.AzureManagementApi.Model;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Utils;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController
    {
        #region Security Groups

        /// <summary>
        /// Removes a security group's O365 link, remotely first and then locally. The remote unsync
        /// runs before the local flag is cleared, so if the service call throws, the catch records
        /// the error and the local account settings stay marked as synced.
        /// </summary>
        public static ResultObject UnSyncGroupWithO365(int itemId, int accountId)
        {
            // The task opened here must be closed by the finally below. Early returns inside the
            // try still pass through that finally, so every exit completes the task.
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UNSYNC_GROUP_WITH_O365");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));
                // The group's general settings supply the group identity that the service needs to
                // unsync it remotely.
                var sg = OrganizationController.GetSecurityGroupGeneralSettings(itemId, accountId, false, true);

                mos.UnSyncGroupWithO365(organizationO365Settings, sg);
                // The group's account row is flagged as no longer synced (false), matching what
                // was just done remotely.
                DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, false);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_UNSYNC_GROUP_WITH_O365", ex);
                TaskManager.WriteError(ex);
            }
            finally
            {
                // A failed result is handed to CompleteResultTask so its errors are attached to
                // the task record. A successful run closes the task without a payload.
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
        /// Deletes O365 security groups in the tenant that have no local counterpart, matched by
        /// MsolGroupObjectId. Example: local groups carry ids {A, B} and the tenant reports {A, B,
        /// C}; only C is deleted. It does nothing when the package has no MOS service (id 0), when
        /// there are no O365 settings, or when no TenantId is set.
        /// </summary>
        public static ResultObject DeleteUnmatchedO365Groups(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_UNMATCHED_O365_GROUPS");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mosServiceId = GetMosServiceId(org.PackageId);
                if (mosServiceId != 0)
                {
                    if (organizationO365Settings != null)
                    {
                        if (organizationO365Settings.TenantId != null)
                        {
                            // Only local groups already linked to O365 (MsolGroupObjectId has a
                            // value) take part in matching. Unlinked local groups can never
                            // protect a remote group from deletion.
                            var localGroups =
                                OrganizationSecurityGroups(itemId, -1).Where(sg => sg.MsolGroupObjectId.HasValue).ToList();
                            var mos = GetMicrosoftOnlineServices(mosServiceId);
                            var securityGroups = mos.GetO365SecurityGroups(organizationO365Settings);
                            // A remote group counts as removed when no linked local group has the
                            // same object id.
                            var removedGroups = securityGroups
                                .Where(securityGroup => (localGroups.FirstOrDefault(x => x.MsolGroupObjectId == securityGroup.MsolGroupObjectId) == null))
                                .ToList();
                            foreach (var sg in removedGroups)
                            {
                                // Each unmatched group is deleted with its own call. An exception
                                // stops the loop, so groups later in the list stay in place and
                                // the catch records the error.
                                mos.DeleteO365SecurityGroup(organizationO365Settings, sg.MsolGroupObjectId.Value);
                            }
                        }
                    }
                }
                // Returning here still runs the finally, which completes the task.
                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_UNMATCHED_O365_GROUPS", ex);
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

        #endregion

        #region Office365 Plans


        /// <summary>
        /// Reads the child offer references stored for a parent offer and maps the returned data
        /// set rows into Office365OfferReference objects.
        /// </summary>
        public static List<Office365OfferReference> GetOfferReferences(string parentOfferId)
        {
            return ObjectUtils.CreateListFromDataSet<Office365OfferReference>(DataProvider.GetO365OfferReferences(parentOfferId));
        }


        /// <summary>
        /// Replaces the whole set of references for a parent offer. Existing rows are deleted
        /// first, then one row is added per entry in references. An empty list therefore leaves the
        /// parent with no references, and duplicate entries are each inserted.
        /// </summary>
        public static ResultObject AddOfferReferences(string ParentOfferId, List<string> references)
        {
            var result = TaskManager.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "ADD_O365_REFERENCES");
            try
            {
                // The delete runs before any insert. If an insert later throws, the delete and any
                // earlier inserts are not undone by this method.
                DataProvider.DeleteO365OfferReferences(ParentOfferId);
                foreach (var reference in references)
                {
                    DataProvider.AddO365OfferReference(
                        new Office365OfferReference()
                        {
                            OfferId = reference,
                            ParentOfferId = ParentOfferId
                        });
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_O365_REFERENCES", ex);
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
        #endregion

        #region Exchange Account
        /// <summary>
        /// Re-creates a local account's user in O365 and, when that succeeds, re-links the local
        /// records to it. The account's UPN domain must pass IsAccountUseO365Domain first; a
        /// negative code from that check is returned in result.Value and no remote call is made.
        /// </summary>
        public static IntResult RecreateO365Account(int itemId, int accountId)
        {
            var result = TaskManager.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "RECREATE_O365_ACCOUNT");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                // The account's manager, if any, is loaded so the new O365 user can be created
                // with the manager's UPN and Azure object id. Both values are passed as null when
                // there is no manager.
                var accountOrganizationUser = GetAccount(itemId, accountId);
                var accountOrganizationUserManager = accountOrganizationUser.Manager == null
                    ? null
                    : ExchangeServerController.GetAccount(itemId, accountOrganizationUser.Manager.AccountId, true);
                var organizationO365settings = OrganizationController.GetOrganizationO365Settings(itemId);
                var mos =
                    GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // MSOL domain is required
                var isO365Domain = IsAccountUseO365Domain(itemId, accountOrganizationUser.UserPrincipalName);
                // IsAccountUseO365Domain returns 0 to allow the create and a negative code to
                // block it. Example: a UPN whose domain is in the organization but has
                // MosDomainType None yields -3110, which ends up in result.Value.
                if (isO365Domain < 0)
                {
                    result.Value = isO365Domain;
                    return result;
                }

                var createO365UserResult = mos.CreateO365User(organizationO365settings,
                    accountOrganizationUser.UserPrincipalName, accountOrganizationUser.AzureObjectId,
                    org.DistinguishedName, accountOrganizationUserManager?.UserPrincipalName,
                    accountOrganizationUserManager?.AzureObjectId,
                    false);

                // The task result is replaced by the create call's result, so both the finally and
                // the caller see the service's outcome and value.
                result = createO365UserResult.Result;
                var azureObjectId = createO365UserResult.AzureObjectId;

                // The follow-up writes run only when the create succeeds. They store the new Azure
                // object id, sync licenses, mark the password and account settings as synced, and
                // clear the account's O365 status flag. A failed create leaves the local records
                // untouched.
                if (result.IsSuccess)
                {
                    DataProvider.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
                    Office365LicensesController.SyncUserO365Licenses(itemId, result.Value);
                    DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, result.Value, true);
                    DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                    DataProvider.UpdateExchangeAccountO365Status(accountId, false);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_RECREATE_O365_ACCOUNT", ex);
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
        /// Pushes a new password for an O365-linked account to the tenant. It returns without any
        /// remote call when the account is not an O365 account, or when O365 settings exist but
        /// SyncPasswords is off. Null settings do not stop it and are passed on to the service.
        /// </summary>
        public static ResultObject SetO365UserPassword(int itemId, int accountId, string password)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_PASSWROD_WITH_O365");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var accountOrganizationUser = GetAccount(itemId, accountId);
                if (!accountOrganizationUser.IsO365Account)
                {
                    return result;
                }

                var organizationO365settings = OrganizationController.GetOrganizationO365Settings(itemId);
                if (organizationO365settings != null && !organizationO365settings.SyncPasswords)
                {
                    return result;
                }
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                // The service result replaces the task result. The local synced flag is set only
                // when that result succeeds.
                result = mos.SetO365UserPassword(organizationO365settings, accountOrganizationUser.UserPrincipalName, password, accountOrganizationUser.AzureObjectId);

                if (result.IsSuccess)
                {
                    DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                }
            }
            catch (Exception ex)
            {
                // The error is logged first in every case. Only exceptions whose message contains
                // "odata.error" become errors on the result; any other exception is rethrown to
                // the caller after the finally has completed the task.
                TaskManager.WriteError(ex);
                if (ex.Message.Contains("odata.error"))
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_PASSWROD_WITH_O365", ex);
                else
                    throw;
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
        #endregion

        #region MSOL API
        /// <summary>
        /// Fetches the tenant's API client credential from the MOS service and returns the
        /// service's result object in place of the one started here. The settings must exist: a
        /// null settings object throws when TenantId is read, and the catch records that as an
        /// error.
        /// </summary>
        public static O365ApiClientCredentialResult GetO365ApiClientCredential(int itemId)
        {
            var result = TaskManager.StartResultTask<O365ApiClientCredentialResult>("MICROSOFT_ONLINE_SERVICES", "GET_O365_API_CLIENT_CREDENTIAL");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                result = GetMicrosoftOnlineServices(
                            GetMosServiceId(org.PackageId))
                        .GetO365ApiClientCredential(organizationO365Settings.TenantId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_GET_O365_API_CLIENT_CREDENTIAL", ex);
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
        /// Regenerates the tenant's API client secret, saves it into the organization's O365
        /// settings, and then makes sure the required Azure roles are assigned. Both remote steps
        /// run through Utils.RunActionWithAttempts with attemptMaxNumber (5) and 5 * 1000 as
        /// arguments. In each lambda, true ends the attempts and false asks for another.
        /// </summary>
        public static ResultObject RegenerateO365ApiClientCredential(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "REGENERATE_O365_API_CLIENT_CREDENTIAL");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.AddError(string.Empty, new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

                int attemptMaxNumber = 5;
                // Holds the regeneration outcome across attempts. An error is added to it only
                // when the failing attempt's number has reached attemptMaxNumber, so it is marked
                // failed only by the last attempt.
                var resultPsObject = new StringResultObject ();
                Utils.RunActionWithAttempts(attemptMaxNumber, 5 * 1000, (attemptNumber) => {
                    try
                    {
                        // A successful attempt replaces resultPsObject with the service's result,
                        // whose Value carries the new secret.
                        resultPsObject = mos.RegenerateO365ApiClientCredential(organizationO365Settings.TenantId);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        TaskManager.Write($"RegenerateO365ApiClientCredential. FailAttempt={attemptNumber}");

                        if (attemptNumber >= attemptMaxNumber)
                        {
                            TaskManager.WriteError(ex);
                            resultPsObject.AddError(string.Empty, ex);
                        }
                        return false;
                    }
                });

                // When regeneration fails, the regeneration result is returned in place of the
                // task result and nothing is saved. The finally still completes the task started
                // above.
                if (!resultPsObject.IsSuccess)
                {
                    return resultPsObject;
                }

                // The secret is persisted before the role step runs. A failure in the role step
                // therefore does not lose the new credential.
                organizationO365Settings.ClientSecret = resultPsObject.Value;
                OrganizationController.UpdateOrganizationO365Settings(itemId, organizationO365Settings);

                // Role assignment failures are only written to the task log, including on the last
                // attempt. They never add an error to the returned result.
                Utils.RunActionWithAttempts(attemptMaxNumber, 5 * 1000, (attemptNumber) => {
                    try
                    {
                        AzureSubscriptionsController.AssignRequiredRolesIfNotExists(itemId, false);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        TaskManager.Write($"AssignRequiredRolesIfNotExists. FailAttempt={attemptNumber}");

                        if (attemptNumber >= attemptMaxNumber)
                        {
                            TaskManager.WriteError(ex);
                        }
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REGENERATE_O365_API_CLIENT_CREDENTIAL", ex);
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
        /// Registers a new API client for the organization's tenant and returns the service's
        /// result in place of the one started here. A null settings object throws when TenantId is
        /// read, and the catch records that as an error.
        /// </summary>
        public static O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId)
        {
            var result = TaskManager.StartResultTask<O365RegisterNewApiClientResult>("MICROSOFT_ONLINE_SERVICES", "REGISTER_NEW_API_CLIENT");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

                result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId))
                    .O365RegisterNewApiClient(organizationO365Settings.TenantId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_REGISTER_NEW_API_CLIENT", ex);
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
        #endregion

        #region Organization

        /// <summary>
        /// These three counters read straight from the data layer for the given organization item,
        /// with no task or error handling around them.
        /// </summary>
        public static int GetOrganizationO365DomainsCount(int itemId)
        {
            return DataProvider.GetOrganizationO365DomainsCount(itemId);
        }

        public static int GetOrganizationO365UsersCount(int itemId)
        {
            return DataProvider.GetOrganizationO365UsersCount(itemId);
        }

        public static int GetOrganizationO365GroupsCount(int itemId)
        {
            return DataProvider.GetOrganizationO365GroupsCount(itemId);
        }

        /// <summary>
        /// Tears down the organization's O365 integration in order. It suspends the Azure
        /// subscription for CSP parent partners when an Azure offer is set, stops syncing each O365
        /// user, removes each O365 domain, and can optionally delete the partner-customer
        /// relationship. Each user is unsynced with leaveUsersInO365 passed through, so that flag
        /// decides what happens to the user objects in the tenant.
        /// </summary>
        public static ResultObject CleanUpO365(int itemId, bool leaveUsersInO365, bool removePartnerRelationship)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CLEAN_UP");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

                // The null-conditional chain makes this skip quietly when there are no settings,
                // no Azure settings, or an empty OfferId.
                if (!string.IsNullOrEmpty(organizationO365Settings?.OrganizationAzureSettings?.OfferId))
                {
                    #region cancel Azure subscription
                    // The partner type comes from policy parameters built for the current
                    // effective user, not from the organization. Only a CspParent partner suspends
                    // the subscription here.
                    var apilongversionpolicy = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
                    if (apilongversionpolicy.PartnerType == CloudSolutionPartnerType.CspParent)
                    {
                        AzureSubscriptionsController.SuspendAzureSubscription(itemId);
                    }
                    #endregion
                }

                var orgUsers = OrganizationController.GetOrganizationO365Users(itemId);
                foreach (var accountOrganizationUser in orgUsers)
                {
                    // Users are unsynced before domains are removed, so domain removal runs after
                    // the accounts using those domains are no longer synced.
                    Singleton<Office365SyncController>.Inst.SetUserSynchronizationWithO365(itemId, accountOrganizationUser.AccountId, false, leaveUsersInO365);
                }

                var orgDomains = OrganizationController.GetOrganizationO365Domains(itemId);
                foreach (var domain in orgDomains)
                {
                    RemoveO365Domain(itemId, domain.DomainId);
                }

                if (removePartnerRelationship)
                {
                    // This looks up the package's service by the "MicrosoftOnlineServices" name. A
                    // value of 0 or less means there is no such service, and the relationship step
                    // is skipped.
                    var serviceId = PackageController.GetPackageServiceId(org.PackageId, "MicrosoftOnlineServices");
                    if (serviceId > 0)
                    {
                        var mos = GetMicrosoftOnlineServices(serviceId);
                        if (organizationO365Settings != null)
                        {
                            if (organizationO365Settings.TenantId != null)
                            {
                                mos.DeletePartnerCustomerRelationship(organizationO365Settings.TenantId.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", ex);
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
        /// Clears every local trace of the O365 link without calling the tenant. For each O365 user
        /// it resets the sync flags and Azure object id and drops roles and licenses. It then
        /// deletes the service account, resets domains, blanks the O365 settings and clears the
        /// cloud agreement acceptance. Unlike the other methods, an exception here is rethrown
        /// after logging instead of being returned in the result.
        /// </summary>
        public static ResultObject CleanUpO365LocalOnly(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CLEAN_UP_LOCAL_ONLY");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

                var orgUsers = OrganizationController.GetOrganizationO365Users(itemId);
                foreach (var accountOrganizationUser in orgUsers)
                {
                    DataProvider.UpdateMosExchangeAccountSettings(itemId, accountOrganizationUser.AccountId, false);
                    DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountOrganizationUser.AccountId, false);
                    DataProvider.UpdateExchangeAccountAzureObjectId(accountOrganizationUser.AccountId, null);
                    DataProvider.DeleteO365UserRoles(accountOrganizationUser.AccountId);
                    DataProvider.RemoveAllO365UserLicenses(accountOrganizationUser.AccountId);
                }

                //delete service account if exist
                var account = OrganizationController.GetAccountByUserPrincipalName(organizationO365Settings.Username);
                if (account != null)
                {
                    OrganizationController.DeleteUser(itemId, account.AccountId, true);
                }

                var orgDomains = OrganizationController.GetOrganizationO365Domains(itemId);
                foreach (var domain in orgDomains)
                {
                    // Each domain is set to MosDomainTypes.None and marked unverified. After this,
                    // IsO365Domain returns -3110 for these domains.
                    DataProvider.UpdateDomainMosSettings(itemId, domain.DomainId, MosDomainTypes.None, false);
                }

                // The settings are overwritten with an object whose credential, tenant and Azure
                // fields are all null, which removes the stored tenant link.
                var newO365Settings = new OrganizationO365Settings
                {
                    Username = null,
                    ClientId = null,
                    ClientSecret = null,
                    TenantId = null,
                    OrganizationAzureSettings = null
                };

                OrganizationController.UpdateOrganizationO365Settings(itemId, newO365Settings);

                Singleton<MicrosoftCloudAgreementController>.Inst.ClearAcceptance(itemId);

            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", ex);
                // The catch throws whatever TaskManager.WriteError returns, so callers receive an
                // exception rather than a failed result. The finally still completes the task
                // before the exception leaves.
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
        #endregion

        #region Domains
        /// <summary>
        /// Classifies a domain for O365 use and returns 0 when it can be used. It returns -3110
        /// when the domain is not found or its MosDomainType is None, and -3111 when it is not an
        /// onmicrosoft domain and is not verified. The onmicrosoft check comes before the
        /// verification check, so an unverified onmicrosoft domain still returns 0.
        /// </summary>
        public static int IsO365Domain(int itemId, int domainId)
        {
            TaskManager.Write($"ItemId: {itemId}, DomainId: {domainId}");

            var domain = OrganizationController.GetOrganizationDomain(itemId, domainId);
            if (domain == null)
            {
                TaskManager.WriteWarning("Domain not found");
                return -3110;
            }

            if (domain.MosDomainType == MosDomainTypes.None)
            {
                return -3110;
            }

            if (IsOnMicrosoftDomain(domain.DomainName))
                return 0;

            if (!domain.MosIsVerified)
                return -3111;

            return 0;
        }

        public static int IsAccountUseO365Domain(int itemId, string userPrincipalName)
        {
            // get domain from string
            var domainName = userPrincipalName.Split('@').LastOrDefault()?.ToLowerInvariant();

            // Both sides are lower-cased, so the match ignores case. The second argument to
            // GetOrganizationDomains is passed as true.
            var domain = OrganizationController.GetOrganizationDomains(itemId, true)
                .FirstOrDefault(x => x.DomainName.ToLowerInvariant() == domainName);

            // A UPN whose domain is not one of the organization's domains returns 0, which callers
            // treat as allowed. Only domains found in the organization go through IsO365Domain's
            // checks.
            return domain != null ? IsO365Domain(itemId, domain.DomainId) : 0;
        }
        #endregion

        #region Sync User Roles
        /// <summary>
        /// Runs the role sync for every O365 user of the organization whose O365WrongAccount flag
        /// is false. It does nothing when there is no MOS service, no settings, no TenantId, or no
        /// qualifying user.
        /// </summary>
        public static ResultObject SynchronizeAzureUsersRoles(int itemId)
        {
            var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES",
                "SYNCHRONIZE_AZURE_USERS_ROLES");
            try
            {
                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);

                var mosServiceId = GetMosServiceId(org.PackageId);
                if (mosServiceId != 0)
                {
                    if (organizationO365Settings != null)
                    {
                        if (organizationO365Settings.TenantId != null)
                        {
                            var users = OrganizationController.GetOrganizationO365Users(itemId)
                                .Where(u=>u.O365WrongAccount == false)
                                .ToList();


                            if (users.Any())
                            {
                                // The account ids are collected so SyncUsersO365Roles can handle
                                // all users in a single call.
                                var accountIds = new List<int>();
                                foreach(var user in users)
                                    accountIds.Add(user.AccountId);

                                SyncUsersO365Roles(itemId, accountIds.ToArray());
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_AZURE_USERS_ROLES", ex);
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

        #endregion

        #region Sync users attributes

        /// <summary>
        /// Pulls user attributes from Azure AD into matching local O365 accounts inside a task run
        /// by RunActionInsideTask. Each Azure user is matched to a local user by Conditions, with
        /// aadUsersPriority passed through. When ShouldSynchronizeAttributes agrees, the Azure
        /// display name, split names, domain and manager are written locally. The
        /// hidden-from-address-list flag is then pushed from local to Azure for every matched user,
        /// and the delta URL and sync time are stored at the end.
        /// </summary>
        public static ResultObject SynchronizeAzureUsersAttributesNew(int itemId, bool aadUsersPriority = true)
        {
            return TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_AZURE_USERS_ATTRIBUTES",
                result =>
                {
                    // The package context is looked up with the current user's UserId, and the
                    // service object is built from it together with itemId.
                    PackageContext cntx = PackageController.GetPackageContext(SecurityContext.User.UserId);
                    var mos = new MicrosoftOnlineServices.MicrosoftOnlineServices(cntx, itemId);
                    // This context is shared by the wrong-account update in the loop and by
                    // SaveSyncResult at the end, which saves changes through it.
                    var db = new Data.Common.EnterpriseServerContext();
                    // get unsynced users
                    List<AzureUser> azureUsers = mos.GetAzureUsers();
                    if (azureUsers != null)
                    {
                        List<OrganizationUser> orgUsers = OrganizationController.GetOrganizationO365Users(itemId);
                        if (orgUsers != null)
                        {
                            // The organization's previous sync record, or null on the first run.
                            // It is passed to ShouldSynchronizeAttributes and later updated or
                            // created by SaveSyncResult.
                            var azureUsersSyncResult =
                                db.AzureUsersSyncResults.FirstOrDefault(
                                    res => res.OrganizationItemId == itemId);

                            // The timestamp is taken before the loop, so the stored sync time
                            // marks the start of this pass and not its end.
                            var currentSyncTime = DateTime.Now;

                            foreach (var azureUser in azureUsers)
                            {
                                var orgUser = orgUsers.FirstOrDefault(user => Conditions(user, azureUser, aadUsersPriority));

                                if (orgUser != null)
                                {
                                    if (ShouldSynchronizeAttributes(orgUser, azureUser, azureUsersSyncResult))
                                    {
                                        // An account flagged as wrong is re-marked through the
                                        // stored procedure with the Azure object id and
                                        // isO365WrongAccount = 0 before its attributes are copied.
                                        if (orgUser.O365WrongAccount)
                                        {
                                            db.Database.ExecuteSqlCommand("sp_MarkMicrosoftOnlineExchangeAccountAsSynced @itemId = {0}, @accountId = {1}, @azureObjectId = {2}, @isO365WrongAccount = 0",
                                                itemId, orgUser.AccountId, azureUser.ObjectId);
                                        }
                                        orgUser.DisplayName = azureUser.DisplayName;

                                        // Azure first and last names are used only when both are
                                        // present. Otherwise the names are derived from the
                                        // display name.
                                        if (!String.IsNullOrWhiteSpace(azureUser.FirstName) &&
                                            !String.IsNullOrWhiteSpace(azureUser.LastName))
                                        {
                                            orgUser.FirstName = azureUser.FirstName;
                                            orgUser.LastName = azureUser.LastName;
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // The display name is split at its last space.
                                                // Example: "Mary Ann Smith" has its last space at
                                                // index 8, giving FirstName "Mary Ann" and LastName
                                                // "Smith".
                                                orgUser.FirstName =
                                                    azureUser.DisplayName.Substring(0,
                                                        azureUser.DisplayName.LastIndexOf(" ", StringComparison.Ordinal));
                                                orgUser.LastName = azureUser.DisplayName.Substring(orgUser.FirstName.Length + 1);
                                            }
                                            catch (Exception e)
                                            {
                                                // A display name with no space makes LastIndexOf
                                                // return -1, and Substring throws. A null display
                                                // name also throws. Either way the whole display
                                                // name becomes FirstName and LastName is set to
                                                // empty.
                                                orgUser.FirstName = azureUser.DisplayName;
                                                orgUser.LastName = string.Empty;
                                            }
                                        }

                                        orgUser.MicrosoftOnlineDomainName = GetDomainFromUpn(azureUser.UserPrincipalName);

                                        if (azureUser.Manager != null)
                                        {
                                            // check
                                            if (String.IsNullOrWhiteSpace(azureUser.Manager.UserPrincipalName))
                                            {
                                                orgUser.ManagerAccount = azureUser.Manager.DisplayName;
                                            }
                                            else
                                            {
                                                var manager =
                                                    OrganizationController.GetAccountByUserPrincipalName(
                                                        azureUser.Manager.UserPrincipalName);
                                                if (manager != null)
                                                {
                                                    // A manager found locally is recorded by email.
                                                    // SetUserManager is called only when there is no
                                                    // current manager link or it points to a different
                                                    // account, so an unchanged manager is left alone.
                                                    orgUser.ManagerAccount = manager.Email;

                                                    // create edge
                                                    if (orgUser.Manager == null ||
                                                        (orgUser.Manager != null &&
                                                         manager.AccountId != orgUser.Manager.AccountId))
                                                    {
                                                        Singleton<OwnershipController>.Inst.SetUserManager(itemId,
                                                            orgUser.AccountId,
                                                            manager.AccountId);
                                                    }
                                                }
                                                else
                                                {
                                                    // A manager UPN with no local account is kept as
                                                    // text, and the existing manager link is not
                                                    // changed.
                                                    orgUser.ManagerAccount = azureUser.Manager.UserPrincipalName;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When Azure reports no manager, the text is cleared
                                            // and any existing manager link is removed.
                                            orgUser.ManagerAccount = null;

                                            // check if we had edge before - and drop it
                                            if (orgUser.Manager != null)
                                            {
                                                Singleton<OwnershipController>.Inst.RemoveUserManager(itemId,
                                                    orgUser.AccountId, orgUser.Manager.AccountId);
                                            }
                                        }

                                        // update
                                        SetUserGeneralSettings(itemId, orgUser.AccountId,
                                            orgUser.DisplayName,
                                            orgUser.FirstName, orgUser.LastName,
                                            orgUser.ManagerAccount, orgUser.JobTitle,
                                            orgUser.Company, orgUser.Department, orgUser.Office,
                                            orgUser.OrganizationId,
                                            null, null, null, orgUser.MicrosoftOnlineDomainName, false);
                                    }
                                    else
                                    {
                                        TaskManager.Write(azureUser.UserPrincipalName + " wasn't updated");
                                    }

                                    // We should synchronize hidden from GAL attribute for all users even for AADUser.
                                    // Need to update only hiddenFromAddressListsEnabled azure object attri.
                                    // Making this for two reasons:
                                    //      1. Prevent users to make app that synchronize all attributes from AADs to local AD.
                                    //      2. Synchronize hiddenFromGAL attribute.
                                    if (orgUser.HiddenFromAddressBook != azureUser.HiddenFromAddressListsEnabled)
                                    {
                                        // This object supplies only the property name and value
                                        // that appear in the failure message below.
                                        SystemObject azureUserUpdate = new SystemObject
                                        {
                                            ObjectPropertiesToUpdate = new[]
                                            {
                                                new ObjectProperty
                                                {
                                                    PropertyName = "hiddenFromAddressListsEnabled",
                                                    PropertyValue = orgUser.HiddenFromAddressBook
                                                }
                                            }
                                        };
                                        // The command runs only when ObjectId parses as a Guid.
                                        // The bool is formatted as "True" or "False" after the
                                        // "$", giving a PowerShell boolean. A failed parse or a
                                        // false return from the command is logged as an error and
                                        // does not stop the loop.
                                        if (!Guid.TryParse(azureUser.ObjectId, out var azureObjectGuid) ||
                                            !mos.ExecuteAzureActiveDirectoryPowerShellCommand(
                                            "Update-MSOLUser -ObjectID \"" + azureObjectGuid + "\" -HiddenFromAddressListsEnabled $" + orgUser.HiddenFromAddressBook))
                                        {
                                            TaskManager.WriteError($"Update-MSOLUser ({azureUserUpdate.ObjectPropertiesToUpdate[0].PropertyName}) \"{azureUser.UserPrincipalName}\" -{azureUserUpdate.ObjectPropertiesToUpdate[0].PropertyName} \"{azureUserUpdate.ObjectPropertiesToUpdate[0].PropertyValue}\" failure");
                                        }
                                        else
                                        {
                                            TaskManager.Write(azureUser.UserPrincipalName + " was updated, as hiddenFromGAL wasn't synchronized");
                                        }
                                    }
                                }
                                else
                                {
                                    // Azure users with no local match are only logged, and nothing
                                    // local is created for them.
                                    TaskManager.WriteWarning(azureUser.UserPrincipalName + " not found in org");
                                }
                            }
                            // The sync record is saved only after the loop has finished, when both
                            // the Azure and the local user lists were fetched. If an exception
                            // ends the loop early, this save does not run.
                            SaveSyncResult(itemId, azureUsersSyncResult, mos.GetUsersDeltaUrl(), db, currentSyncTime);
                        }
                    }
                    else
                    {
                        // A null Azure user list fails the whole action, so no sync record is
                        // saved for this run.
                        throw new Exception("Could not fetch users from Azure AD");
                    }
                    return result;
                });
        }

        /// <summary>
        /// Writes the delta URL and sync time into the organization's sync record, creating the
        /// record when none exists yet, and saves through the caller's context. That context must
        /// be the one that loaded usersSyncResult, so changes to an existing record are saved.
        /// </summary>
        private static void SaveSyncResult(int itemId, AzureUsersSyncResult usersSyncResult, string deltaLink,
            Data.Common.EnterpriseServerContext db, DateTime currentSyncTime)
        {
            if (usersSyncResult != null)
            {
                usersSyncResult.DeltaUrl = deltaLink;
                usersSyncResult.TimeOfLastSync = currentSyncTime;
            }
            else
            {
                usersSyncResult = new AzureUsersSyncResult()
                {
                    OrganizationItemId = itemId,
                    DeltaUrl = deltaLink,
                    TimeOfLastSync = currentSyncTime
                };
                db.AzureUsersSyncResults.Add(usersSyncResult);
            }
            // One SaveChanges call stores both the new or updated sync record and any other
            // pending changes tracked by the same context.
            db.SaveChanges();
        }
        #endregion

    }
}
