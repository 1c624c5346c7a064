/*
 * Keeps Microsoft 365 user licenses consistent across the remote online service, the local
 * database, the per-user identity protection settings and the audit records. A license change
 * first tries to swap one SKU for another on the remote service and lower the old subscription's
 * quantity, using Utils.RepeatingRunAttempts with an attempt count and a time budget. If the old
 * license has add-ons the new offer doesn't provide, or the swap fails, it falls back to removing
 * the old license and then adding the new one along with any matching add-ons. Queries read
 * licenses either from the local database or from the live service. A helper runs per-item actions
 * on dedicated threads in fixed-size batches, and a shared field carries a worker's cancellation
 * back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalleRex.Base.Common;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class Office365LicensesController : IOffice365LicensesController
{
    /// <summary>
    /// Unless leaveUserInO365 is true, unassigns the license's SKU from the user on the remote
    /// service, then deletes the local row. Failures are recorded in the returned result, not
    /// thrown.
    /// </summary>
    private ResultObject DeleteUserO365ExternalLicense(int itemId, int licenseId, bool leaveUserInO365, LicenseAuditScope auditScope)
    {
        var result = new ResultObject() { IsSuccess = true };
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_USER_O365_EXTERNAL_LICENSE"))
        {
            try
            {
                _taskManager.WriteParameter("licenseId", licenseId);

                var license = _microsoftOnlineServicesController.Value.GetUserO365LicenseById(licenseId);
                if (license == null)
                {
                    // Returns before any task parameter beyond licenseId is written or any remote
                    // call is made.
                    return LicenseNotFound(licenseId);
                }

                var org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException(OrganizationNotFound));
                    return result;
                }

                var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mosId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
                var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosId, itemId);
                // The account is found by the license's own ItemId and AccountId, not by the
                // itemId argument.
                var user = _microsoftOnlineServicesController.Value.GetAccount(license.ItemId, license.AccountId);

                if (leaveUserInO365 == false)
                {
                    try
                    {
                        mos.RemoveLicenseFromUserBySkuId(user.UserPrincipalName, user.AzureObjectId, settings, license.SkuId);
                    }
                    catch (Exception exception)
                    {
                        // Only an error that IsLicenseAlreadyGone recognises is swallowed. Any
                        // other failure reaches the outer catch, so the database row is kept.
                        if (!IsLicenseAlreadyGone(exception))
                            throw;
                        // License already removed from M365.
                        // Proceed with DB deletion.
                    }
                    // The audit entry is written only when the remote unassignment was attempted.
                    AuditLicenseRemoved(auditScope, license.AccountId, license.Name, license.OfferId);
                }

                // The row is deleted in both branches, so with leaveUserInO365 set the remote
                // assignment stays while the local record goes.
                _dataProvider.DeleteO365UserLicense(licenseId);

                // The four identity protection updates run after the row is deleted and use the
                // license's ItemId with the account's id.
                _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(
                    license.ItemId, user.AccountId);
                _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(
                    license.ItemId, user.AccountId);
                _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(
                    license.ItemId, user.AccountId);
                _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(
                    license.ItemId, user.AccountId);

                if (result.IsSuccess)
                {
                    // For offer id X and SKU G this gives "X;G".
                    result.AdditionalInfo = license.OfferId + ";" + license.SkuId.ToString();
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_USER_O365_EXTERNAL_LICENSE", ex);
                _taskManager.WriteError(ex);
            }

            return result;
        }
    }

    public ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId)
    {
        // Uses 3 attempts by default.
        return ChangeUserO365License(licenseToAdd, licenseToRemoveId, 3);
    }

    public ResultObject ChangeUserO365License(O365UserLicense licenseToAdd, int licenseToRemoveId, int attemptsNumber)
    {
        var result = new ResultObject() { IsSuccess = true };
        // The old license is looked up before the task starts, so a missing license returns
        // without a task record.
        var licenseToRemove = _microsoftOnlineServicesController.Value.GetUserO365LicenseById(licenseToRemoveId);
        if (licenseToRemove == null)
        {
            return LicenseNotFound(licenseToRemoveId);
        }
        using (_taskManager.StartTask(
                   "MICROSOFT_ONLINE_SERVICES",
                   ChangeLicenseOfUserTask,
                   licenseToAdd.ItemId,
                   new BackgroundTaskParameter(OfferIdTaskParameter, (licenseToAdd.OfferId + "|" + licenseToRemove.OfferId))))
        {
            try
            {
                var org = _organizationController.Value.GetOrganization(licenseToAdd.ItemId, false);
                if (org == null)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new NullReferenceException(OrganizationNotFound));
                    return result;
                }

                var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(licenseToAdd.ItemId, licenseToAdd.OfferId);
                // The quota of the new offer is checked before anything changes remotely.
                if (quota.QuotaExhausted)
                {
                    result.IsSuccess = false;
                    result.AddError(string.Empty, new Exception(QUOTA_IS_EXHAUSTED));
                    return result;
                }

                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, licenseToAdd.ItemId);
                var partnerAccountId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);
                var offerToAdd = AddOrChangeO365Subscription(licenseToAdd, mos, quota, partnerAccountId, o365Settings);
                licenseToAdd.Name = offerToAdd.DisplayName;
                var account = _microsoftOnlineServicesController.Value.GetAccount(licenseToAdd.ItemId, licenseToAdd.AccountId);

                SetAadUserLocationAttributes(licenseToAdd.ItemId, mos, account, o365Settings);

                // The SKU is the last path segment of OfferUrl, so "a/b/G" yields G. A segment
                // that isn't a GUID makes the Guid constructor throw, and the outer catch records
                // that error.
                var skuIdOnly = offerToAdd.OfferUrl.Split('/').Last();
                var skuIdForAdd = new Guid(skuIdOnly);
                var skuIdForRemove = licenseToRemove.SkuId;
                var addedLicenseSkuId = Guid.Empty;
                var attemptsCounter = 0;
                // These are the old license's add-ons, which must carry over to the new license.
                var oldAddonLicensesForRemove = GetO365UserChildLicenses(org.Id, licenseToRemove).ToArray();
                var availableAddonsForNewLicense = _dataProvider.GetO365OfferAddons(offerToAdd.OfferId);
                try
                {
                    // Ids on both sides are uppercased with the invariant culture. Both this
                    // check's exception and a failure of the retried swap land in the bare catch
                    // below, which switches to remove-and-add.
                    CheckLicensesCompatibles(oldAddonLicensesForRemove, availableAddonsForNewLicense.Select(o => o.OfferId.ToUpperInvariant()).ToArray());
                    Utils.RepeatingRunAttempts(attemptsNumber, LicenseQueryTimeBudgetMs, () =>
                    {
                        _taskManager.Write(
                            $"ChangeUserO365License: Account='{account.DisplayName}', " +
                            $"'{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}', " +
                            $"skuIdForAdd='{skuIdForAdd}', skuIdForRemove='{skuIdForRemove}' " +
                            $"Attempt {++attemptsCounter}");

                        // addedLicenseSkuId is assigned through the closure and read after the
                        // retries succeed.
                        addedLicenseSkuId = mos.ChangeUserLicenseBySkuId(account.UserPrincipalName, account.AzureObjectId, o365Settings, skuIdForAdd, skuIdForRemove);
                        // This runs in the same attempt as the swap, so its failure is handled
                        // like a failed swap.
                        DecreaseSubscriptionQuantityForOldLicense(licenseToRemove, mos, o365Settings, partnerAccountId, account);
                    });
                }
                catch
                {
                    // Returns the fallback's result directly. The database and identity protection
                    // steps below are skipped because the fallback goes through
                    // DeleteUserO365License and AddO365LicenseToUser instead.
                    result = ChangeUserO365LicenseByRemoveAndAdd(licenseToAdd, account, licenseToRemove, offerToAdd, oldAddonLicensesForRemove, availableAddonsForNewLicense, attemptsNumber);
                    return result;
                }

                // Stores the SKU returned by the remote call rather than skuIdForAdd.
                licenseToAdd.SkuId = addedLicenseSkuId;
                // The old row is deleted before the new row is added.
                DeleteOldLicenseFromDb(licenseToRemoveId);
                _dataProvider.AddO365UserLicense(licenseToAdd);
                AuditLicenseChanged(licenseToAdd.AccountId, licenseToRemove.Name, licenseToAdd.Name);

                _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(
                    org.Id, account.AccountId);
                _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(
                    org.Id, account.AccountId);
                _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(
                    org.Id, account.AccountId);
                _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(
                    org.Id, account.AccountId);

                // Exchange Online is disabled on the new license only when the organisation has
                // on-premise mailboxes enabled and the settings don't opt out.
                if (!o365Settings.NotDisableExchangeOnlineWhenExchangeOnPrimiseExists && _microsoftOnlineServicesController.Value.IsExchangeOnpremiseMailboxesEnabled(org))
                {
                    _microsoftOnlineServicesController.Value.DisableExchangeOnlineServicePlan(licenseToAdd, licenseToAdd.SkuId);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_CHANGE_LICENSE_OF_USER", ex);
                _taskManager.WriteError(ex);
            }
            return result;
        }
    }

    /// <summary>
    /// Keeps only those subscriptions for the old offer whose payer is the partner account and
    /// whose state is Enabled. It then passes a single item describing this user, together with the
    /// old offer's allocated quota, to DecreaseSubscriptionQuantityIfNeed. partnerAccountId must
    /// parse as a GUID, otherwise the filter throws.
    /// </summary>
    private void DecreaseSubscriptionQuantityForOldLicense(O365UserLicense licenseToRemove, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings,
        string partnerAccountId, OrganizationUser account)
    {
        var oldOffer = new O365Offer(licenseToRemove.OfferId);
        var subscriptions = mos.GetMosSubscriptions(o365Settings, oldOffer).Where(x => x.Payer == new Guid(partnerAccountId)).ToList();
        subscriptions = subscriptions.Where(x => x.State == MosSubscriptionState.Enabled).ToList();
        var oldQuota = _microsoftOnlineServicesController.Value.GetOfferQuota(licenseToRemove.ItemId, oldOffer.OfferId);
        DecreaseSubscriptionQuantityIfNeed(subscriptions, o365Settings, oldOffer, [new BulkAssignResultItem()
        {
            UserPrincipalName = account.UserPrincipalName,
            ObjectId = account.AzureObjectId,
            AccountId = account.AccountId
        }], mos, partnerAccountId, oldQuota.QuotaAllocatedValue, licenseToRemove.ItemId);
    }

    /// <summary>
    /// Deletes the old license and, if that succeeds, adds the new one. For each old add-on it then
    /// adds the new offer's add-on with the same display name, ignoring case. Old add-ons with no
    /// match are skipped, and the loop stops at the first failed addition. The returned result is
    /// the last operation's.
    /// </summary>
    private ResultObject ChangeUserO365LicenseByRemoveAndAdd(
        O365UserLicense licenseToAdd,
        OrganizationUser account, O365UserLicense licenseToRemove,
        O365Offer offerToAdd, O365UserLicense[] addonLicensesForRemove,
        O365Offer[] availableAddonsForNewLicense, int attemptsNumber)
    {
        _taskManager.Write($"ChangeUserO365License: Account='{account.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attempt: 'Removing old license'");
        // A single scope is shared by the delete and the add, and CallerWritesEntry marks that
        // this method writes the audit entry itself.
        var ctx = new LicenseAuditScope { CallerWritesEntry = true };
        var result = DeleteUserO365License(licenseToAdd.ItemId, licenseToRemove.Id, false, false, false, ctx);
        if (result.IsSuccess)
        {
            _taskManager.Write($"ChangeUserO365License: Account='{account.DisplayName}', '{licenseToRemove.Name}' -> '{offerToAdd.DisplayName}'. Attempt: 'Add new license'");
            result = AddO365LicenseToUser(licenseToAdd, attemptsNumber, false, ctx);
            if (result.IsSuccess)
            {
                foreach (var oldAddonLicense in addonLicensesForRemove)
                {
                    // Add-ons are matched by display name here, whereas CheckLicensesCompatibles
                    // matches by offer id.
                    var offer = availableAddonsForNewLicense.FirstOrDefault(a => a.DisplayName.EqualsCI(oldAddonLicense.Name));
                    if (offer != null)
                    {
                        var addonLicense = new O365UserLicense
                        {
                            OfferId = offer.OfferId,
                            AccountId = licenseToAdd.AccountId,
                            ItemId = licenseToAdd.ItemId,
                        };
                        // Uses the overload without an attempt count or audit scope.
                        result = AddO365LicenseToUser(addonLicense, false);
                        if (!result.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }
        }
        // The audit is written whether or not the steps succeeded.
        AuditLicenseChangedByRemoveAndAdd(ctx, licenseToAdd.AccountId, licenseToRemove.Name, offerToAdd.DisplayName);
        return result;
    }

    /// <summary>
    /// Throws if any child license's uppercased offer id is missing from the list. An empty child
    /// array never throws, and the list must already be uppercased.
    /// </summary>
    private void CheckLicensesCompatibles(O365UserLicense[] childLicensesForRemove, string[] availableAddonsForNewLicense)
    {
        if (Array.Exists(childLicensesForRemove, r => !availableAddonsForNewLicense.Contains(r.OfferId.ToUpperInvariant())))
        {
            _taskManager.Write("License has incompatible addon(s), so can't be just changed. Remove and Add will be applied");
            throw new BasePanelException("License has incompatible addon(s), so can't be just changed. Remove and Add will be applied");
        }
    }

    private void DeleteOldLicenseFromDb(int licenseToRemoveId)
    {
        _dataProvider.DeleteO365UserLicense(licenseToRemoveId);
    }

    public O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId)
    {
        // Reads the licenses recorded locally; no remote call is made.
        return _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false, false).ToArray();
    }

    /// <summary>
    /// Returns an organisation's Microsoft 365 accounts whose local licenses include the
    /// OneDriveDesktopKiosk resource group and the Exchange resource group. The two groups may come
    /// from one license or from two. Null license lists and null ResourceGroups are treated as not
    /// matching.
    /// </summary>
    public List<OrganizationUser> GetO365UserPrincipalNamesWithOneDriveLicenses(int itemId)
    {
        return _organizationController.Value.GetOrganizationUsers(itemId)
               .Where(u => u.IsO365Account)
               .Select(u =>
               {
                   var licenses = GetLocalO365UserLicenses(itemId, u.AccountId)?.ToList();
                   if (licenses != null && licenses.Exists(l => l.ResourceGroups != null && l.ResourceGroups.Exists(_ => _.Name == O365ResourceGroups.OneDriveDesktopKiosk.ToString()))
                       && licenses.Exists(l => l.ResourceGroups != null && l.ResourceGroups.Exists(_ => _.Name == O365ResourceGroups.Exchange.ToString())))
                   {
                       return u;
                   }

                   return null;
               }).Where(u => u != null)
               .ToList();
    }

    public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId)
    {
        var user = _microsoftOnlineServicesController.Value.GetAccount(itemId, accountId);
        // Resolves the principal name and Azure object id from the local account before querying
        // the live service.
        return RemoteO365UserLicenses(itemId, user.UserPrincipalName, user.AzureObjectId);
    }

    /// <summary>
    /// Makes one call for the license list and one call per license for its service plans, so three
    /// licenses cost four calls.
    /// </summary>
    private O365UserLicense[] RemoteO365UserLicenses(int itemId, string userPrincipalName, string azureObjectId)
    {
        var org = _organizationController.Value.GetOrganization(itemId);
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        var mosId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
        var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosId, itemId);
        var licenses = mos.GetUserO365LicensesExtra(userPrincipalName, azureObjectId, settings);
        foreach (var license in licenses)
        {
            license.ServicePlans = mos.GetUserO365ServicePlans(userPrincipalName, azureObjectId, settings, license.SkuId).ToList();
        }

        return licenses.ToArray();
    }

    public O365UserLicense[] GetRemoteO365UserLicenses(int itemId, string userPrincipalName)
    {
        // Passes no Azure object id, so the lookup depends on the principal name alone.
        return RemoteO365UserLicenses(itemId, userPrincipalName, null);
    }

    /// <summary>
    /// Creates one thread per action string and starts them in batches of _maxThreadsNumber,
    /// waiting for each batch before building the next. For example, 10 items with a limit of 4 run
    /// as 4, 4, 2. Results are added through lockingOperations in completion order, and actions
    /// that throw are logged and left out.
    /// </summary>
    private List<ChangeO365LicenseResultObject> RunChangeLicenseActionsMultithreaded(LockingOperations lockingOperations, string[] actionsData, Func<string, ChangeO365LicenseResultObject> action)
    {
        var results = new List<ChangeO365LicenseResultObject>();
        var threads = new List<Thread>();
        // Cleared so that a cancellation left over from an earlier run isn't rethrown.
        _canceledException = null;

        foreach (var actionData in actionsData)
        {
            var task = new Thread(() =>
            {
                try
                {
                    var result = action.Invoke(actionData);
                    lockingOperations.AddToList(result, results);
                }
                catch (OperationCanceledException ex)
                {
                    // If several workers are cancelled, the last one to write this field wins. The
                    // wait helper rethrows it after the batch.
                    _canceledException = ex;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
                finally
                {
                    // Decrements the counter that the wait loop polls, on every exit path.
                    lockingOperations.RemoveThread();
                }
            });
            threads.Add(task);

            if (threads.Count >= _maxThreadsNumber)
            {
                // If this rethrows a cancellation, the remaining items never get threads.
                StartThreadsAndWait(lockingOperations, threads);
                threads.Clear();
            }
        }
        if (threads.Any())
        {
            StartThreadsAndWait(lockingOperations, threads);
            threads.Clear();
        }

        return results;
    }

    /// <summary>
    /// Increments the counter before each start, and undoes the increment if Start throws, then
    /// rethrows with earlier threads still running. It then polls once per second until the counter
    /// reaches zero and no thread is alive. With a null lockingOperations only IsAlive is checked.
    /// </summary>
    private void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
    {
        foreach (var task in tasks)
        {
            try
            {
                lockingOperations?.AddThread();
                task.Start();
            }
            catch (Exception)
            {
                lockingOperations?.RemoveThread();
                throw;
            }
        }

        while (true)
        {
            Thread.Sleep(1000);
            if (lockingOperations != null && lockingOperations.ThreadsCount > 0)
                continue;

            if (!tasks.Any(t => t.IsAlive))
                break;
        }

        // Raises the captured cancellation on the caller's thread once the whole batch has
        // stopped.
        if (_canceledException != null)
            throw _canceledException;
    }
}
