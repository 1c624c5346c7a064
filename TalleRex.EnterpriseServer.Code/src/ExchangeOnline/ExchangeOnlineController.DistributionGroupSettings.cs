/*
 * Manages Exchange Online distribution groups for an organization item and saves several mailbox
 * settings. Most members either pass one remote call through
 * ExecuteOnExchangeOnlineWithErrorTranslation or resolve the organization, credentials and service
 * proxy themselves and call the proxy directly. Changing operations run inside a _taskManager
 * task, and most of them log a failure before rethrowing it. Import reads groups already recorded
 * locally and recreates them online. Delete and the email-address setter keep local database
 * records in step with the online change under a transaction or unit of work.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Utils = TalleRex.Base.Common.Utils;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    #region Distribution List


    /// <summary>
    /// Each group is handled in its own try block, so one failing group does not stop the rest. For
    /// each group the method loads the local account and its general settings, keeps only managers
    /// returned by GetOnlyO36AccountsWithExtData, creates the group online, then applies mail flow,
    /// members and addresses. Failures are gathered and thrown together at the end.
    /// </summary>
    public void ImportDistributionGroupsFromExchange(int itemId, ExchangeAccount[] groupsForImport)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "IMPORT_DISTRIBUTION_GROUPS_FROM_EXCHANGE", itemId))
        {
            try
            {
                var org = GetOrganizationOrException(itemId);

                // The null check runs after the organization lookup, so a missing organization is
                // reported before a missing list.
                if (groupsForImport == null)
                {
                    throw new ArgumentNullException(nameof(groupsForImport));
                }

                var credentials = GetExchangeOnlineCredentials(org);
                var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                var errors = new List<string>();

                foreach (var account in groupsForImport.Select((g) => g.AccountName))
                {
                    try
                    {
                        var groupData = _exchangeServerController.Value.GetAccountByAccountNameWoId(account);
                        var group = _exchangeServerController.Value.GetDistributionListGeneralSettings(itemId, groupData.AccountId);

                        group.ManagerAccount = GetOnlyO36AccountsWithExtData(group.ManagerAccount);
                        // Each manager is sent by AzureObjectId when one is set, otherwise by
                        // UserPrincipalName.
                        var onlineGroup = new ExchangeOnlineCreateDistributionGroup
                        {
                            Name = groupData.DisplayName,
                            Email = groupData.PrimaryEmailAddress,
                            ManagedBy = group.ManagerAccount.Select((a) => string.IsNullOrEmpty(a.AzureObjectId) ? a.UserPrincipalName : a.AzureObjectId).ToList()
                        };

                        proxy.CreateDistributionGroup(credentials, onlineGroup);
                        // These calls run only after CreateDistributionGroup succeeds. If one of
                        // them throws, the group stays created online, the later steps for that
                        // group are skipped, and the error is recorded for the summary.
                        SetDistributionGroupMailFlow(itemId, groupData, onlineGroup.Name);
                        SetDistributionGroupMembers(itemId, group, onlineGroup.Name);
                        SetDistributionGroupMailAddresses(itemId, groupData, onlineGroup.Name);
                    }
                    catch (Exception error)
                    {
                        _taskManager.WriteError(error);
                        errors.Add($"(((Distribution list '{account}' Error: {error.Message})))");
                    }
                }

                if (errors.Any())
                {
                    // Aggregate runs only on a non-empty list, because of the Any check, and it
                    // joins messages with no separator. The triple parentheses keep them apart.
                    // For failures on 'a' and 'b' the result is "(((Distribution list 'a' Error:
                    // x)))(((Distribution list 'b' Error: y)))", with the numeric code -5300.
                    var errorMessage = errors.Aggregate((s, s1) => s + s1);
                    throw new BusinessErrorException(new[]
                    {
                        new BusinessError
                        {
                            Message = errorMessage,
                            Code = (-5300).ToString(CultureInfo.InvariantCulture)
                        }
                    });
                }
            }
            catch (Exception error)
            {
                // This also catches the aggregated BusinessErrorException, so the summary is
                // written to the task log as well as each per-group error.
                _taskManager.WriteError(error);
                throw;
            }
        }
    }

    /// <summary>
    /// The group is deleted online first and then from the local database, both inside one database
    /// transaction. If the online call fails with a message containing "couldn't be found" or "not
    /// supported on GroupMailbox" (culture-sensitive substring match), the local record is still
    /// removed and committed. Any other error rolls back and rethrows.
    /// </summary>
    public void DeleteDistributionGroup(int itemId, string identifier)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_DISTRIBUTION_GROUP", itemId, [new BackgroundTaskParameter("identifier", identifier)]))
        {
            LogExtension.SetItemName(identifier, _taskManager);

            using var db = _dbContextFactory.Create();
            using var transaction = db.Database.BeginTransaction();

            try
            {
                ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                {
                    exos.DeleteDistributionGroup(credentials, identifier);
                });

                // This runs only after the online delete returns, so a failed online call leaves
                // the local row untouched.
                DeleteDistributionGroupFromDb(itemId, identifier, db);

                transaction.Commit();
                _taskManager.Write($"Distribution group '{identifier}' deleted successfully.");
            }
            catch (BusinessErrorException ex) when (
                ex.Message.Contains("couldn't be found", StringComparison.CurrentCulture) ||
                ex.Message.Contains("not supported on GroupMailbox", StringComparison.CurrentCulture))
            {
                DeleteDistributionGroupFromDb(itemId, identifier, db);

                _taskManager.Write($"Distribution group '{identifier}' not found in Exchange Online. Deleted from local DB.");

                transaction.Commit();
            }
            catch (Exception error)
            {
                transaction.Rollback();
                _taskManager.WriteError(error);
                throw;
            }
        }
    }

    /// <summary>
    /// When no matching account or entity exists the method does nothing. Calling it again for an
    /// identifier that is already gone is therefore harmless.
    /// </summary>
    private void DeleteDistributionGroupFromDb(int itemId, string identifier, EnterpriseServerContext db)
    {
        var exchangeAccount = GetDistributionListAccount(itemId, identifier, db);
        if (exchangeAccount == null) return;

        var entity = db.ExchangeAccounts.Find(exchangeAccount.AccountId);
        if (entity != null)
        {
            db.ExchangeAccounts.Remove(entity);
            db.SaveChanges();
        }
    }

    /// <summary>
    /// Matches on organization item, primary email address and account type DistributionList or
    /// Contact. The query runs inside dbContext.OpenCryptoKey. The result is null when nothing
    /// matches, and it is the first row found when several match.
    /// </summary>
    private ExchangeAccount GetDistributionListAccount(int orgItemId, string primaryEmailAddress, EnterpriseServerContext dbContext)
    {
        IQueryable<ExchangeAccount> accounts = OrganizationController.GetOrganizationExchangeAccounts(orgItemId, dbContext)
            .Where((a) => a.ItemId == orgItemId
                          && (a.AccountType == ExchangeAccountType.DistributionList || a.AccountType == ExchangeAccountType.Contact)
                          && a.PrimaryEmailAddress == primaryEmailAddress);

        return dbContext.OpenCryptoKey(() => accounts.FirstOrDefault());
    }

    #endregion

    #region Email addresses

    /// <summary>
    /// The result is materialized as a List, so callers get a snapshot of the addresses online at
    /// call time.
    /// </summary>
    public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAddresses(int itemId, string identity)
    {
        return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetDistributionGroupEmailAdresses(credentials, identity)).ToList();
    }

    /// <summary>
    /// The addresses currently online are read before anything changes, because they are needed to
    /// find an existing local record whose primary address is being replaced. Local records are
    /// updated first and the online set is pushed afterwards. The unit of work is committed only
    /// when the online call succeeds.
    /// </summary>
    public void SetDistributionGroupEmailAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_DISTRIBUTION_GROUP_EMAIL_ADDRESSES", itemId))
        {
            LogExtension.SetItemName(identity, _taskManager);
            using (var uow = new UnitOfWork(_dataProvider.ConnectionString, IsolationLevel.ReadCommitted))
            {
                try
                {
                    var org = GetOrganizationOrException(itemId);

                    var previousOnlineAddresses = GetDistributionGroupEmailAddresses(itemId, identity);

                    try
                    {
                        var newPrimaryAddress = addresses.FirstOrDefault((x) => x.IsPrimary);
                        var primaryEmailAddress = newPrimaryAddress != null ? newPrimaryAddress.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "") : identity;

                        // An account already keyed by the new primary address only needs its
                        // address list replaced.
                        var exchangeAccount = GetExchangeAccountByUpn(itemId, primaryEmailAddress);
                        if (exchangeAccount != null)
                        {
                            SaveAccountEmailAddressesToDB(exchangeAccount.AccountId, addresses, uow);
                        }
                        else
                        {
                            var originalPrimary = false;
                            // Otherwise the previous online addresses are searched in order. The
                            // first one with a local account is treated as the group being
                            // renamed: its UPN and primary address become the new primary, and its
                            // address list is replaced.
                            foreach (var address in previousOnlineAddresses)
                            {
                                var account = address.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", "");

                                exchangeAccount = GetExchangeAccountByUpn(itemId, account);
                                if (exchangeAccount != null)
                                {
                                    originalPrimary = true;

                                    _dataProvider.UpdateExchangeAccountUserPrincipalName(exchangeAccount.AccountId, primaryEmailAddress);
                                    _dataProvider.UpdateExchangeAccountPrimaryEmailAddress(exchangeAccount.AccountId, primaryEmailAddress);

                                    SaveAccountEmailAddressesToDB(exchangeAccount.AccountId, addresses, uow);
                                    break;
                                }
                            }

                            // If no local record matches either the new or the old addresses, a
                            // new DistributionList account is created from the group's online
                            // general settings.
                            if (!originalPrimary)
                            {
                                var settings = GetDistributionGroupGeneralSettings(itemId, identity);

                                // The built name is passed both as the account name and again as a
                                // later argument of AddAccountToDB.
                                var accountName = _organizationController.Value.BuildAccountNameEx(org, settings.Name, null);
                                var accountId = AddAccountToDB(itemId, ExchangeAccountType.DistributionList, accountName, settings.DisplayName, primaryEmailAddress, false,
                                    MailboxManagerActions.None, accountName, null, 0, null, null, null, null);
                                SaveAccountEmailAddressesToDB(accountId, addresses, uow);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Database errors are logged and swallowed here. The online update below
                        // still runs and the unit of work can still commit.
                        _taskManager.WriteError(ex, "Error on saving distribution group email addresses to DB");
                    }

                    // If this throws, the outer catch rolls back the unit of work and rethrows.
                    ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    {
                        exos.SetDistributionGroupEmailAdresses(credentials, identity, addresses.ToArray());
                    });

                    uow.Commit();
                }
                catch (Exception error)
                {
                    uow.Rollback();
                    _taskManager.WriteError(error);
                    throw;
                }
            }
        }
    }

    #endregion

    #region Recipients

    /// <summary>
    /// This only delegates the availability check for one address to the online service through the
    /// error-translating helper.
    /// </summary>
    public bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress address)
    {
        return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.CheckEmailAdressesAvailability(credentials, address));
    }

    #endregion

    #region Mailbox

    /// <summary>
    /// Resolves organization, credentials and proxy itself and calls the proxy directly, without
    /// the error-translating helper and without starting a task.
    /// </summary>
    public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);

        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

        return proxy.GetMailboxMemberOf(credentials, mailboxName);
    }

    #endregion

    #region Distribution List Member Of

    /// <summary>
    /// The retry wrapper sits inside the error-translation delegate, so retries happen before any
    /// error is translated. groups starts empty, so an empty list is returned if the delegate never
    /// assigns it. In the result, each group's Name becomes the Id.
    /// </summary>
    public List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, string identity)
    {
        using (_taskManager.StartTask("EXCHANGE", "GET_ONLINEDISTR_LIST_BYMEMBER"))
        {
            Collection<ExchangeOnlineDistributionGroupTableItem> groups = [];
            ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
            {
                Utils.RepeatingRunAttempts(3, 30000, ["try again after some time"], () =>
                {
                    groups = exos.GetExchangeOnlineDistributionGroupsByMember(credentials, identity);
                });
            });

            return groups
                .Select((group) => new ExchangeOnlineDistributionGroup
                {
                    Id = group.Name,
                    DisplayName = group.DisplayName,
                    PrimaryEmailAddress = group.EmailAddress
                })
                .ToList();
        }
    }

    /// <summary>
    /// The task is started with the identity as a parameter, and errors are logged before being
    /// rethrown to the caller.
    /// </summary>
    public void SetDistributionGroupMemberOf(int itemId, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_DISTIRUBTION_GROUP_MEMBER_OF", itemId, new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);

            try
            {
                ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                {
                    exos.UpdateDistributionGroupMemberOf(credentials, identity, update);
                });
            }
            catch (Exception error)
            {
                _taskManager.WriteError(error);
                throw;
            }
        }
    }

    #endregion

    #region Distribution List permissions

    /// <summary>
    /// This is a read-only call through the error-translating helper, and it starts no task.
    /// </summary>
    public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity)
    {
        return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetDistributionGroupPermissions(credentials, identity));
    }

    /// <summary>
    /// The whole permissions object is passed to the service in a single call.
    /// </summary>
    public void SetDistributionGroupPermissions(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_DISTIRUBTION_GROUP_PERMISSIONS", itemId, new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);

            try
            {
                ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.SetDistributionGroupPermissions(credentials, identity, permissions));
            }
            catch (Exception error)
            {
                _taskManager.WriteError(error);
                throw;
            }
        }
    }

    #endregion

    #region Distribution List Mail Flow

    /// <summary>
    /// This is a read-only counterpart to SetDistributionGroupMailFlow and starts no task.
    /// </summary>
    public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity)
    {
        return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetDistributionGroupMailFlow(credentials, identity));
    }

    /// <summary>
    /// The task records the identity as a parameter, so the log shows which group's mail flow was
    /// changed.
    /// </summary>
    public void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_DISTRIBUTION_GROUP_MAIL_FLOW", itemId, new BackgroundTaskParameter("identity", identity)))
        {
            LogExtension.SetItemName(identity, _taskManager);

            try
            {
                ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.SetDistributionGroupMailFlow(credentials, identity, mailFlow));
            }
            catch (Exception error)
            {
                _taskManager.WriteError(error);
                throw;
            }
        }
    }
    #endregion
    #region Mailbox
    /// <summary>
    /// generalInfo is cast to ExchangeOnlineMailboxShortGeneral before sending, so the proxy
    /// receives that type. No task is started and no error translation is applied.
    /// </summary>
    public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);

        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

        proxy.SetMailboxGeneralInformation(credentials, mailboxName, (ExchangeOnlineMailboxShortGeneral)generalInfo);
    }

    /// <summary>
    /// Follows the same direct resolve-and-call pattern as SaveExchangeOnlineMailboxGeneralData,
    /// passing the custom attributes through unchanged.
    /// </summary>
    public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);

        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

        proxy.SetMailBoxCustomAttributes(credentials, mailboxName, attributes);
    }

    /// <summary>
    /// Contact information is passed to the proxy unchanged. Any exception from the lookup or the
    /// call reaches the caller as thrown.
    /// </summary>
    public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);

        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

        proxy.SetMailBoxContactInformation(credentials, mailboxName, contact);
    }

    /// <summary>
    /// The same direct pattern is used here. Organization, credentials and proxy are resolved again
    /// on every call, with nothing cached between calls.
    /// </summary>
    public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip)
    {
        var org = GetOrganizationOrException(itemId);
        var credentials = GetExchangeOnlineCredentials(org);

        var proxy = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

        proxy.SetMailBoxMailTip(credentials, mailboxName, tip);
    }

    #endregion
}
