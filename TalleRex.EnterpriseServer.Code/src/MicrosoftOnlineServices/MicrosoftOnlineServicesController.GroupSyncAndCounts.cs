/*
 * Keeps an organization's Entra ID (Office 365) groups, users, passwords and roles in step with
 * its local account records, and answers count and domain-eligibility queries. Most public
 * operations open a named task on _taskManager and load the organization by itemId. They then get
 * a MicrosoftOnlineServicesProxy from GetMosServiceId(org.PackageId) and record failures as errors
 * on a ResultObject instead of throwing, though SetO365UserPassword and SynchronizeAzureUsersRoles
 * let some exceptions escape. The domain checks return numeric codes (0, -3110, -3111), and
 * RecreateO365Account hands a negative code back as its result value. The count methods query the
 * database context directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using CreateO365UserResult = TalleRex.Providers.HostedSolution.CreateO365UserResult;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Office 365 synchronization methods

        /// <summary>
        /// Builds the list of cloud group members that also exist locally as Office 365 accounts of
        /// this organization, then has the organization controller reconcile the local group
        /// against that list. The operation's outcome messages go into InfoMessages, and the full
        /// sync result is logged to the task as JSON.
        /// </summary>
        public ResultObject SyncEntraIdGroupMembersWithAd(int itemId, int groupAccountId)
        {
            ResultObject result = new ResultObject()
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_ENTRA_ID_GROUP_WITH_AD"))
            {
                try
                {
                    // An unknown item id ends the call with IsSuccess false and an error under an
                    // empty key, before any group lookup.
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("",
                            new NullReferenceException("Organization not found"));

                        return result;
                    }

                    OrganizationSecurityGroup securityGroup =
                        _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false);

                    // Logs the group's Azure object id and account name as task parameters, so
                    // failures later in the run can be traced to a specific group.
                    _taskManager.WriteParameter("securityGroup.AzureObjectId", securityGroup.AzureObjectId);
                    _taskManager.WriteParameter("securityGroup.AccountName", securityGroup.AccountName);

                    // Members whose user principal name carries the #EXT# or #EXT- marker
                    // (external guest identities) are dropped before any local lookup is made.
                    ExchangeAccount[] accountsToAdd = GetGroupMembers(itemId, securityGroup.AzureObjectId)
                        .Where(m => !(m.UserPrincipalName.Contains("#EXT#")
                                      || m.UserPrincipalName.Contains("#EXT-")))
                        .Where(m =>
                        {
                            // MsolUser rows are skipped so that the match lands on a local account
                            // of another type with the same name. A match from a different
                            // organization item counts as no match.
                            ExchangeAccount account = _exchangeServerController.Value.GetAccountsByAccountName(m.UserPrincipalName)
                                .FirstOrDefault(a => a.AccountType != ExchangeAccountType.MsolUser);

                            if (account == null || account.ItemId != itemId)
                            {
                                return false;
                            }

                            // Side effect inside the filter: each kept member is stamped with the
                            // local account id, which the later group sync relies on to identify
                            // accounts.
                            m.AccountId = account.AccountId;

                            // skip AAD-only users
                            account = _exchangeServerController.Value.GetAccount(itemId, account.AccountId);

                            // A second lookup by item and account id supplies the IsO365Account
                            // flag. For example, a member with a local account that is not an
                            // Office 365 account passes the first checks but is excluded here.
                            return account.IsO365Account;
                        }).ToArray();

                    // The current side of the comparison is the group's local members already
                    // flagged as Office 365 accounts. Non-O365 local members take no part in the
                    // sync.
                    ExchangeAccount[] existingAccounts =
                        securityGroup.MembersAccounts.Where(x => x.IsO365Account).ToArray();

                    SyncGroupWithO365Result syncGroupWithO365Result =
                        _organizationController.Value.SyncEntraIdGroupWithAdGroupMembers(
                            itemId, securityGroup, accountsToAdd, existingAccounts);

                    result.InfoMessages.AddRange(syncGroupWithO365Result.ResultMessages);
                    _taskManager.WriteParameter("syncInfo",
                        JsonConvert.SerializeObject(syncGroupWithO365Result, Formatting.Indented));

                    return result;
                }
                catch (Exception ex) when (ex.Message.Contains("does not exist", StringComparison.InvariantCultureIgnoreCase))
                {
                    _taskManager.WriteWarning($"Orphaned Group detected: Local group with Id ‘{groupAccountId}’ " +
                                              $"is linked to an AAD Group that no longer exists.");
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_ENTRA_ID_GROUP_WITH_AD", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Fills in each given account's AzureObjectId by matching its user principal name against
        /// the organization's guest users, returning at once for an empty array so the guest list
        /// is not fetched.
        /// </summary>
        private void AddObjectIdForGuestUsers(int itemId, ExchangeAccount[] guestUsers)
        {
            if (guestUsers.Length == 0)
            {
                return;
            }

            GuestUser[] azureGuestUsers = _guestUsersController.Value.GetGuestUsers(itemId);

            foreach (var guestUser in guestUsers)
            {
                // The match uses ==, so it is exact and case-sensitive. An account with no
                // matching guest gets a null AzureObjectId, and a matching id is formatted with
                // the "D" format specifier.
                guestUser.AzureObjectId = azureGuestUsers.FirstOrDefault(x => x.UserPrincipalName == guestUser.UserPrincipalName)?.ObjectId
                    .ToString("D");
            }
        }

        /// <summary>
        /// Detaches one local group from Office 365. The cloud-side call runs only when the group
        /// is still found there, while the local flag is cleared in either case.
        /// </summary>
        public ResultObject UnSyncGroupWithO365(int itemId, int accountId)
        {
            ResultObject result = new ResultObject
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "UNSYNC_GROUP_WITH_O365"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("",
                            new NullReferenceException("Organization not found"));

                        return result;
                    }

                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    MicrosoftOnlineServicesProxy mosProxy = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

                    // The extra true argument asks for group settings that include the
                    // O365GroupNotFound check, which decides whether the proxy call is made.
                    var securityGroup = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, accountId, false, true);
                    if (!securityGroup.O365GroupNotFound)
                    {
                        mosProxy.UnSyncGroupWithO365(settings, securityGroup);
                    }

                    // Runs even when the cloud group was missing, so a group that is already gone
                    // in Office 365 is still marked as unsynced locally.
                    _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, false);
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_UNSYNC_GROUP_WITH_O365", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Finds Office 365 security groups that no local security group refers to and unsyncs each
        /// of them. The method does nothing, yet still reports success, when there is no service id
        /// (0), no O365 settings or no tenant id.
        /// </summary>
        public ResultObject DeleteUnmatchedO365Groups(int itemId)
        {
            ResultObject result = new ResultObject()
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "DELETE_UNMATCHED_O365_GROUPS"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("",
                            new NullReferenceException("Organization not found"));

                        return result;
                    }

                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    int mosId = GetMosServiceId(org.PackageId);

                    if (mosId != 0 && settings is not null)
                    {
                        if (settings.TenantId.HasValue)
                        {
                            // Local security groups with a backslash in the primary email address,
                            // and the one named "basic-security-group", are excluded. They
                            // therefore never protect a cloud group from removal.
                            ExchangeAccount[] securityGroupsEa =
                                _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.SecurityGroup, true)
                                .Where(exchangeAccount => !exchangeAccount.PrimaryEmailAddress.Contains("\\") &&
                                                          exchangeAccount.AccountName != "basic-security-group")
                                .ToArray();


                            MicrosoftOnlineServicesProxy mosProxy = GetMicrosoftOnlineServices(mosId, itemId);

                            // A cloud group survives only if some local group's Notes equals its
                            // AzureObjectId. For example, local Notes {A, B} against cloud groups
                            // {A, B, C} leaves only C. With no local groups at all, All is true
                            // for every cloud group, so every cloud group is selected.
                            List<OrganizationSecurityGroup> securityGroups =
                                mosProxy.GetO365SecurityGroups(settings)
                                    .Where(groupSec => securityGroupsEa.All(g => g.Notes != groupSec.AzureObjectId))
                                    .ToList();

                            // Groups are unsynced one at a time. An exception from one call ends
                            // the loop, and groups already processed stay unsynced.
                            foreach (OrganizationSecurityGroup group in securityGroups)
                            {
                                mosProxy.UnSyncGroupWithO365(settings, group);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_UNMATCHED_O365_GROUPS", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        #endregion

        #region O365 License

        public List<Office365OfferReference> GetOfferReferences(string parentOfferId)
        {
            // Converts the data set returned for the parent offer id into a list of
            // Office365OfferReference objects.
            return ObjectUtils.CreateListFromDataSet<Office365OfferReference>(_dataProvider.GetO365OfferReferences(parentOfferId));
        }

        /// <summary>
        /// Replaces the whole set of references for a parent offer: the old rows are deleted first,
        /// then one row is inserted per given id. The result is an IntResult whose Value is not set
        /// here.
        /// </summary>
        public ResultObject AddOfferReferences(string ParentOfferId, List<string> references)
        {
            IntResult result = new IntResult()
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_O365_REFERENCES"))
            {
                try
                {
                    // Deleting before inserting makes the call a full replacement. An empty list
                    // therefore just clears the parent's references, and repeated ids in the list
                    // are each inserted. If an insert throws, the deletion and any earlier inserts
                    // are not rolled back here.
                    _dataProvider.DeleteO365OfferReferences(ParentOfferId);

                    foreach (string reference in references)
                    {
                        _dataProvider.AddO365OfferReference(
                            new Office365OfferReference
                            {
                                OfferId = reference,
                                ParentOfferId = ParentOfferId
                            });
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_O365_REFERENCES", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
        #endregion

        /// <summary>
        /// Creates the user again in Office 365 from its local record and then reapplies the local
        /// bookkeeping and access policies. When the account's domain is not usable, the domain
        /// code is returned as Value while IsSuccess stays true.
        /// </summary>
        public IntResult RecreateO365Account(int itemId, int accountId)
        {
            IntResult result = new IntResult()
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "RECREATE_O365_ACCOUNT"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("",
                            new NullReferenceException("Organization not found"));

                        return result;
                    }

                    OrganizationUser account = GetAccount(itemId, accountId);

                    // The manager is loaded as an Exchange account only when one is set, and its
                    // principal name and object id are passed as null otherwise.
                    ExchangeAccount manager = (account.Manager == null)
                        ? null
                        : _exchangeServerController.Value.GetAccount(itemId, account.Manager.AccountId);

                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    MicrosoftOnlineServicesProxy mosProxy = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

                    // A negative code means the user principal name's domain is unknown, has no
                    // domain type (-3110) or is unverified (-3111). In that case nothing is
                    // created in the cloud.
                    int domainCode = IsAccountUseO365DomainCode(itemId, account.UserPrincipalName);
                    if (domainCode < 0)
                    {
                        result.Value = domainCode;
                        return result;
                    }

                    // A second load with extra data supplies PasswordNeverExpires and the full
                    // user object that CreateO365User receives alongside the individual fields.
                    OrganizationUser account2 = _organizationController.Value.GetUserGeneralSettingsWithExtraData(itemId, accountId, false);
                    CreateO365UserResult createO365UserResult = mosProxy.CreateO365User(settings, account.UserPrincipalName,
                        account.AzureObjectId, org.DistinguishedName, manager?.UserPrincipalName, manager?.AzureObjectId,
                        account2.PasswordNeverExpires, account2);

                    // The whole result object is replaced by the proxy's result, so success and
                    // Value now come from the creation call. The catch below adds its error to
                    // this replaced object.
                    result = createO365UserResult.Result;

                    if (result.IsSuccess)
                    {
                        // The new Azure object id is stored first, before the later updates, which
                        // work on the freshly created cloud user.
                        _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, createO365UserResult.AzureObjectId);

                        // The license sync and the password-synced flag use result.Value as the
                        // account id, while the calls that follow use accountId.
                        _office365LicensesController.Value.SyncUserO365Licenses(itemId, result.Value, false, null);
                        _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, result.Value, true);

                        _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                        _dataProvider.UpdateExchangeAccountO365Status(accountId, false);
                        // After the account is marked as synced, the six policy updates reapply
                        // MFA, legacy-authentication blocking and identity-protection risk
                        // settings for the new cloud user, one call per policy.
                        _organizationController.Value.UpdateEnforceMFAConditionalAccessForO365User(itemId, account.AccountId);
                        _organizationController.Value.UpdateBlockLegacyAuthenticationAccessForO365User(itemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(itemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(itemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(itemId, account.AccountId);
                        _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(itemId, account.AccountId);
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_RECREATE_O365_ACCOUNT", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Pushes a new password to the user's Office 365 identity. The call returns success
        /// without doing anything when the account is not an Office 365 account, password sync is
        /// off or absent, or the domain is federated.
        /// </summary>
        public ResultObject SetO365UserPassword(int itemId, int accountId, string password)
        {
            ResultObject result = new ResultObject()
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_USER_PASSWORD_WITH_O365"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("",
                            new NullReferenceException("Organization not found"));

                        return result;
                    }

                    OrganizationUser account = GetAccount(itemId, accountId);

                    if (!account.IsO365Account)
                    {
                        return result;
                    }

                    OrganizationO365Settings settings =
                        _organizationController.Value.GetOrganizationO365Settings(itemId);

                    if (settings == null || !settings.SyncPasswords)
                    {
                        return result;
                    }

                    if (settings.FederatedDomain)
                    {
                        return result;
                    }

                    // The proxy's result replaces the local one, so the password-synced flag is
                    // set only when the cloud update reports success.
                    result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId)
                        .SetO365UserPassword(settings, account.UserPrincipalName, password, account.AzureObjectId);

                    if (result.IsSuccess)
                    {
                        _dataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception is logged to the task first. Only messages containing
                    // "odata.error" become a result error, and any other exception is rethrown
                    // from inside the using block, so the task is still disposed.
                    _taskManager.WriteError(ex);
                    if (ex.Message.Contains("odata.error"))
                    {
                        result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_PASSWROD_WITH_O365", ex);
                    }
                    else
                    {
                        throw;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Counts the organization's domains whose MosDomainType is above zero, that is, domains
        /// given any Office 365 domain type.
        /// </summary>
        public int GetOrganizationO365DomainsCount(int itemId)
        {
            using var context = _dbContextFactory.Create();

            return context.ExchangeOrganizationDomains.Where(x => x.ItemID == itemId && x.MosDomainType > 0).Count();
        }

        public int GetOrganizationO365UsersCount(int itemId)
        {
            // Counts accounts of the types listed in O365UsersCountAccountTypes that are flagged
            // as Office 365 accounts.
            return GetExchangeAccountsCount(itemId, O365UsersCountAccountTypes);
        }

        public int GetOrganizationO365GroupsCount(int itemId)
        {
            // Groups here cover both security groups and distribution lists, counted together.
            ExchangeAccountType[] accountTypesArray = { ExchangeAccountType.SecurityGroup, ExchangeAccountType.DistributionList };

            return GetExchangeAccountsCount(itemId, accountTypesArray);
        }

        /// <summary>
        /// Shared counter: an account counts only if it belongs to the item, is flagged
        /// IsO365Account, and has one of the given types.
        /// </summary>
        private int GetExchangeAccountsCount(int itemId, ExchangeAccountType[] accountTypesArray)
        {
            using var context = _dbContextFactory.Create();

            // The enum values are cast to int because AccountType is compared as an integer column
            // in the query.
            return context.ExchangeAccounts
                .Where(e => e.ItemID == itemId && e.IsO365Account && accountTypesArray.Cast<int>().Contains(e.AccountType)).Count();
        }

        #region Domains

        /// <summary>
        /// Returns 0 when the domain can be used for Office 365 accounts, -3110 when it is missing
        /// or has no domain type, and -3111 when it is typed but unverified.
        /// </summary>
        public int IsO365Domain(int itemId, int domainId)
        {
            OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);

            // A missing domain is logged here and reported as -3110, like an unknown domain type.
            if (domain == null)
            {
                _taskManager.Write($"ItemId: {itemId}, DomainId: {domainId}");
                _taskManager.WriteWarning("Domain not found");
                return -3110;
            }

            //domain type should be defined
            if (domain.MosDomainType == MosDomainTypes.None)
                return -3110;

            //onmicrosoft.com domain should be present
            if (IsOnMicrosoftDomain(domain.DomainName))
                return 0;

            // Only domains that IsOnMicrosoftDomain rejects get this far, so verification is
            // required of them alone. A typed, verified domain falls through to 0.
            if (!domain.MosIsVerified)
                return -3111;

            return 0;
        }

        public int IsAccountUseO365DomainCode(int itemId, string userPrincipalName)
        {
            string domainName = userPrincipalName.Split('@').LastOrDefault();
            OrganizationDomainName domain = _organizationController.Value.GetOrganizationDomains(itemId)
                .FirstOrDefault(x => x.DomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase));

            if (domain != null)
                return IsO365Domain(itemId, domain.DomainId);
            else
                return -3110;
        }

        public bool IsAccountUseO365Domain(int itemId, string userPrincipalName)
        {
            // True only for code 0. Both -3110 and -3111 count as not using an Office 365 domain.
            return IsAccountUseO365DomainCode(itemId, userPrincipalName) == 0;
        }
        #endregion

        /// <summary>
        /// Syncs Azure roles for all of the organization's Office 365 users not flagged
        /// O365WrongAccount. It does nothing and reports success when there is no service id, no
        /// settings, no tenant id or no eligible user.
        /// </summary>
        public ResultObject SynchronizeAzureUsersRoles(int itemId)
        {
            ResultObject result = new ResultObject()
            {
                // will be set to false in case of errors
                IsSuccess = true
            };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_AZURE_USERS_ROLES"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);

                    if (org is null)
                    {
                        result.IsSuccess = false;
                        result.AddError("",
                            new NullReferenceException("Organization not found"));

                        return result;
                    }

                    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    int mosId = GetMosServiceId(org.PackageId);

                    if (mosId != 0 && settings is not null)
                    {
                        if (settings.TenantId.HasValue)
                        {
                            List<OrganizationUser> accounts = _organizationController.Value.GetOrganizationO365Users(itemId)
                                .Where(u => !u.O365WrongAccount).ToList();

                            if (accounts.Any())
                            {
                                // Only account ids are passed on, because SyncUsersO365Roles takes
                                // the ids as an array.
                                var accountIds = new List<int>();
                                foreach (OrganizationUser account in accounts)
                                {
                                    accountIds.Add(account.AccountId);
                                }

                                this.SyncUsersO365Roles(itemId, accountIds.ToArray());
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_AZURE_USERS_ROLES", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
    }
}
