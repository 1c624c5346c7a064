/*
 * Manages Office 365 licenses, resource groups, subscriptions and license-mismatch reports for a
 * hosting item through the Office 365 provider. Most public methods first call GetOrganization,
 * which takes the item's first stored license row and then asks the provider for the organization,
 * its license, groups and usage location. Later provider calls key on org.OrganizationId. Assign
 * and remove requests are trimmed to accounts known to the organization and go through the private
 * BulkAssign, which batches them by SKU and service plan. Subscription changes are queued:
 * AddBackgroundTaskToProcessO365SubscriptionsAsync stores the payload in shared task data, and
 * SubscriptionProcessStarted, behind a static one-slot semaphore, applies it and syncs
 * ConnectWise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class Office365LicensesController : IOffice365LicensesController
{
    #region static Tasks.
    /// <summary>
    /// Both the enqueue method and SubscriptionProcessStarted use this key in
    /// BackgroundTask.TaskStartedData. There is one slot per key, so each enqueue writes over the
    /// list stored by the previous one.
    /// </summary>
    private const string BackgroundTaskDataKey = "BackgroundTaskData";

    // Singleton background task instance gate to avoid multiple threads processing queue
    private static readonly SemaphoreSlim locker = new(1, 1);

    // Detect background task (by background task method class name and method name) 
    private static Predicate<BackgroundTask> SingleBackgroundTaskPredicate()
    {
        // Matches the dispatcher task. It needs a non-null task with a non-zero ItemId and a
        // TaskName equal to BackgroundTask.Name. Tasks with ItemId 0 are skipped here and left to
        // SubscriptionTaskPredicate.
        return task =>
        {
            if (task == null)
            {
                return false;
            }
            if (task.ItemId == 0)
            {
                return false;
            }
            return task.TaskName == BackgroundTask.Name;
        };
    }

    private static Predicate<BackgroundTask> SubscriptionTaskPredicate(int itemId)
    {
        // Matches the queued subscription task for one item. It needs a non-null task with ItemId
        // 0, a TaskName equal to the composed method path, and a PackageId equal to itemId.
        return task =>
        {
            if (task == null)
            {
                return false;
            }
            if (task.ItemId != 0)
            {
                return false;
            }
            // nameof returns only the last identifier of each part, so this builds
            // "TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Office365LicensesController.AddOrRemoveSubscriptions".
            var name = $"{nameof(TalleRex)}.{nameof(TalleRex.EnterpriseServer)}.{nameof(TalleRex.EnterpriseServer.Code)}.{nameof(TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices)}.{nameof(Office365LicensesController)}.{nameof(AddOrRemoveSubscriptions)}";
            if (task.TaskName != name)
            {
                return false;
            }
            if (task.PackageId != itemId)
            {
                return false;
            }
            return true;
        };
    }
    #endregion
    #region Links.

    public List<O365Link> GetLinks(int userId, int itemId, string email)
    {
        // Returns a one-element list. The email is placed as-is into the URL path as the user
        // identifier, with no encoding.
        var list = new List<O365Link>
        {
            new O365Link()
            {
                Name = "Azure AD",
                Url = $"https://entra.microsoft.com/#view/Microsoft_AAD_IAM/UsersManagementMenuBlade/~/MsGraphUsers/userId/{email}"
            }
        };

        return list;
    }
    #endregion
    #region Organization
    public List<OrganizationUser> GetO365Accounts(int itemId, bool includeNotExistingInExchange)
    {
        // With includeNotExistingInExchange true, room and equipment mailboxes skip the Office 365
        // lookup and keep the IsO365Account value they were loaded with, so the filter below may
        // drop or keep them on that basis.
        var accounts = GetRawO365Accounts(itemId, includeNotExistingInExchange);
        return accounts.Where(x => x.IsO365Account).ToList();
    }
    #endregion
    #region License.
    public O365Plan? GetLicensePlanTotals(int itemId)
    {
        // Reads the grouped licenses and turns them into a plan. The result is null unless one of
        // them carries the Advanced suite SKU.
        var availableLicenses = GetRawO365Licenses(itemId);
        return ConvertToLicensePlan(availableLicenses);
    }
    #endregion

    #region License Assignments.
    public List<OrganizationUser> GetUsersWithLicense(int itemId, string skuId, string servicePlanId)
    {
        var org = GetOrganization(itemId);

        if (org is null)
            throw new EnterpriseServerBaseException("User not found");

        // Searches GrouppedLicenses for rows with this SKU, and with this service plan too when
        // one is given. An account may hold several matching rows, so Distinct collapses them
        // before the lookup.
        var licenses = GetRawLicenses(org.GrouppedLicenses, skuId, servicePlanId);
        var accountIds = licenses.Select(x => x.AccountId).Distinct().ToArray();
        return GetUsers(accountIds);
    }


    public List<OrganizationUser> GetUsersWithoutLicense(int itemId, string skuId, string servicePlanId)
    {
        // Matches against AllLicenses with the same SKU and optional-plan filter as
        // GetUsersWithLicense, and resolves the matching account ids to active users.
        var org = GetOrganization(itemId);
        var licenses = GetRawLicenses(org.AllLicenses, skuId, servicePlanId);
        var accountIds = licenses.Select(x => x.AccountId).Distinct().ToArray();
        return GetUsers(accountIds);
    }
    public List<OrganizationUser> GetUsersWithALicense(int itemId)
    {
        // Takes every account that has any license row, whatever the SKU, dedupes the ids and
        // returns only the active accounts, sorted by name.
        var org = GetOrganization(itemId);
        var accountIds = org.AllLicenses.Select(x => x.AccountId).Distinct().ToArray();
        return GetUsers(accountIds);
    }
    public List<OrganizationUser> GetUsersWithoutALicense(int itemId)
    {
        var org = GetOrganization(itemId);
        // GetRawO365Accounts calls GetOrganization again, so the provider lookups run twice in
        // this method.
        var accounts = GetRawO365Accounts(itemId, false);
        var accountIds = org.AllLicenses.Select(x => x.AccountId).Distinct().ToArray();

        // The result is the package accounts that have no license row. Unlike GetUsers, this list
        // is not filtered on IsActive or IsO365Account and is not sorted.
        var users = accounts
            .Where(x => !accountIds.Contains(x.AccountId))
            .ToList();

        return users;
    }

    #region Assign licenses

    public BulkAssignResult AssignLicenses(int itemId, int[] accountIds, string skuId, string servicePlanId)
    {
        // A null or empty selection is rejected before any organization or provider lookup runs.
        if (accountIds == null || accountIds.Length == 0)
        {
            throw new ArgumentException("No users selected.", nameof(accountIds));
        }
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }

        // The allowed ids are the union of licensed accounts and package accounts, so an
        // unlicensed mailbox in the package can still be selected.
        var orgAccountIds = GetOrganizationAccountIds(org, itemId);
        // Keeps the caller's order and silently drops ids from other organizations. For example,
        // [5, 9, 12] against allowed {5, 12} gives [5, 12]. An exception is thrown only when
        // nothing remains.
        var ids = accountIds.Where(id => orgAccountIds.Contains(id)).ToList();
        if (ids.Count == 0)
            throw new EnterpriseServerBaseException("No users selected");

        var action = new ChangeLicenseAction
        {
            ActionName = ChangeLicenseAction.ActionNames.AddAccountLicense,
            AccountIds = [.. ids],
            SkuId = skuId,
            ServicePlanId = servicePlanId
        };

        // The single add action goes through the same batching path as mixed bulk requests.
        return BulkAssign(org, [action]);
    }

    public ResultObject AddLicense(int itemId, int accountId, string skuId, string servicePlanId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // Uses the same membership rule as AssignLicenses: the account must hold some license in
        // the organization or belong to the package.
        if (!GetOrganizationAccountIds(org, itemId).Contains(accountId))
        {
            throw new EnterpriseServerBaseException("User not found");
        }
        // The provider's result is passed back unchanged, so a failure arrives as an invalid
        // ResultObject, not as an exception.
        var r = Providers.Office365.O365.AddLicense(org.OrganizationId, accountId, skuId, servicePlanId);
        return r;
    }

    private int[] GetOrganizationAccountIds(Organization org, int itemId)
    {
        // Passes includeNotExistingInExchange as true, so room and equipment mailboxes count
        // without an Office 365 existence query.
        var packageAccountIds = GetRawO365Accounts(itemId, true).Select(a => a.AccountId);
        // Union removes duplicates, so an account that both holds a license and belongs to the
        // package appears once.
        return [.. org.AllLicenses.Select(l => l.AccountId).Union(packageAccountIds)];
    }
    #endregion

    #region Remove Licenses.
    public BulkAssignResult RemoveLicenses(int itemId, int[] accountIds, string skuId, string servicePlanId)
    {
        // Mirrors AssignLicenses, including the ownership filter and its exceptions, but builds a
        // RemoveAccountLicense action.
        if (accountIds == null || accountIds.Length == 0)
        {
            throw new ArgumentException("No users selected.", nameof(accountIds));
        }
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }

        var orgAccountIds = GetOrganizationAccountIds(org, itemId);
        var ids = accountIds.Where(id => orgAccountIds.Contains(id)).ToList();
        if (ids.Count == 0)
            throw new EnterpriseServerBaseException("No users selected");

        var action = new ChangeLicenseAction
        {
            ActionName = ChangeLicenseAction.ActionNames.RemoveAccountLicense,
            AccountIds = [.. ids],
            SkuId = skuId,
            ServicePlanId = servicePlanId
        };

        return BulkAssign(org, [action]);
    }
    #endregion

    #region Bulk Assign.
    /// <summary>
    /// Sorts actions by ActionName, and any other action name is ignored. All additions are sent
    /// before any removal, so an add and a remove for the same license in one request end with the
    /// license removed.
    /// </summary>
    private BulkAssignResult BulkAssign(Organization org, ChangeLicenseAction[] actions)
    {
        List<ChangeLicenseAction> addActions = [.. actions.Where(a => a.ActionName == ChangeLicenseAction.ActionNames.AddAccountLicense)];
        List<ChangeLicenseAction> removeActions = [.. actions.Where(a => a.ActionName == ChangeLicenseAction.ActionNames.RemoveAccountLicense)];

        // Collects the provider results that failed or that reported a Microsoft error message.
        List<ChangeO365LicenseResultObject> errors = [];

        if (addActions.Count > 0)
        {
            List<int> alreadyHave = [];

            // Groups by SKU and service plan, treating a null plan as "". The id lists are merged
            // and deduplicated. For example, (X, null, [1,2]) and (X, "", [2,3]) become one call
            // for X with [1,2,3].
            var rolled = addActions
                .GroupBy(a => (a.SkuId, ServicePlanId: a.ServicePlanId ?? ""), a => a.AccountIds!)
                .Select(g => new
                {
                    SkuId = g.Key.SkuId!,
                    ServicePlanId = g.Key.ServicePlanId,
                    AccountIds = g.SelectMany(x => x!).Distinct().ToArray()
                })
                .ToList();

            foreach (var roll in rolled)
            {
                // One provider call per SKU and plan pair, instead of one per account.
                var result = Providers.Office365.O365.AddBulkLicense(org.OrganizationId, roll.SkuId, roll.ServicePlanId, roll.AccountIds);
                // A valid result that still carries MicrosoftErrorMessage is recorded as an error,
                // and every account in that batch is marked as already having the license.
                if (!result.IsValid)
                {
                    errors.Add(result);
                }
                else if (result.MicrosoftErrorMessage != null)
                {
                    // Add to errors, so that the UI can show a warning that the user already has the license.
                    errors.Add(result);
                    alreadyHave.AddRange(roll.AccountIds);
                }
            }

            // Runs after all add calls, so grouping is not affected. It strips the marked ids from
            // the callers' own ChangeLicenseAction lists, and the callers can see that change
            // afterwards.
            foreach (int id in alreadyHave)
            {
                foreach (var action in addActions)
                {
                    action.AccountIds?.Remove(id);
                }
            }
        }

        if (removeActions.Count > 0)
        {
            // Removals use the same grouping rule as additions: null and empty plan ids share a
            // group and the account ids are deduplicated.
            var rolled = removeActions
                .GroupBy(a => (a.SkuId, ServicePlanId: a.ServicePlanId ?? ""), a => a.AccountIds!)
                .Select(g => new
                {
                    SkuId = g.Key.SkuId!,
                    ServicePlanId = g.Key.ServicePlanId,
                    AccountIds = g.SelectMany(x => x!).Distinct().ToArray()
                })
                .ToList();

            foreach (var roll in rolled)
            {
                var result = Providers.Office365.O365.RemoveBulkLicense(org.OrganizationId, roll.SkuId, roll.ServicePlanId, roll.AccountIds);
                // Removals record only invalid results. A Microsoft error message on a valid
                // removal is not inspected.
                if (!result.IsValid)
                {
                    errors.Add(result);
                }
            }

        }

        var response = new BulkAssignResult();
        return response;
    }


    private static List<O365UserLicense> GetRawLicenses(List<O365UserLicense> licenses, string skuId, string servicePlanId)
    {
        // SkuId is compared with ordinal, case-sensitive equality. A null or empty servicePlanId
        // turns off the plan filter, so every license of that SKU matches.
        var list = licenses.Where(x => x.SkuId == skuId && (string.IsNullOrEmpty(servicePlanId) || x.ContainsServicePlanId(servicePlanId))).ToList();
        return list;
    }


    public BulkAssignResult BulkAssign(int itemId, List<ChangeLicenseAction> actions)
    {
        var org = GetOrganization(itemId);
        // The public entry point checks ownership against licensed accounts only. It does not add
        // package accounts the way AssignLicenses does, so an unlicensed package account is
        // filtered out here.
        var orgAccountIds = org.AllLicenses.Select(x => x.AccountId).Distinct().ToArray();

        //check user to be sure that user belongs to right organization
        foreach (var action in actions.Where(a => a.AccountIds != null))
        {
            // Actions with a null AccountIds skip this check and reach BulkAssign as they are. If
            // one action keeps no owned ids, the whole request throws before any provider call.
            var ids = action.AccountIds!.Where(id => orgAccountIds.Contains(id)).ToList();
            if (ids.Count == 0)
                throw new EnterpriseServerBaseException("No users selected");

            // Replaces the caller's list with the filtered one. For example, [3, 8] with owned {3}
            // leaves the action holding [3].
            action.AccountIds = [.. ids];
        }

        var result = BulkAssign(org, [.. actions]);

        return result;
    }
    #endregion
    #endregion

    #region Groups.
    public List<O365ResourceGroup> GetResourceGroups(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // The provider list is returned as is, with no local filtering or mapping.
        var groups = Providers.Office365.O365.GetUserGroups(org.OrganizationId);
        return groups;
    }

    public O365ResourceGroup GetResourceGroup(int itemId, string groupId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // The group is fetched by id, but the returned object is found by matching DisplayName in
        // the full list. If two groups share a display name, the first one is returned.
        var p = Providers.Office365.O365.GetUserGroupProperties(org.OrganizationId, groupId);
        var groups = GetResourceGroups(itemId);
        var group = groups.Find(g => g.DisplayName == p.DisplayName);
        if (group is null)
        {
            throw new EnterpriseServerBaseException("Group not found");
        }
        return group;
    }


    public List<O365ResourceGroup> GetExistingResourceGroups(int itemId)
    {

        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // Makes the same provider call as GetResourceGroups. Other methods here call this overload
        // to get the current groups.
        var groups = Providers.Office365.O365.GetUserGroups(org.OrganizationId);
        return groups;
    }

    public List<SecurityGroupInfo> GetAvailableGroups(int itemId)
    {
        var org = GetOrganization(itemId);
        // Requires at least one grouped license, and only the first one's SkuId is used to query
        // the available groups.
        var license = org.GrouppedLicenses.FirstOrDefault();

        if (license is null)
            throw new EnterpriseServerBaseException("Please create organization SkuAdvanced");

        var existingGroups = GetExistingResourceGroups(itemId);
        var policyResultGroups = GetResultGroups(existingGroups);

        var items = new List<SecurityGroupInfo>();
        // Groups from GetResultGroups come first, marked true. Provider groups are appended after
        // them, marked false.
        foreach (var group in policyResultGroups)
            items.Add(new SecurityGroupInfo(group, true));

        var availableGroups = Providers.Office365.O365.GetAvailableResourceGroups(org.OrganizationId, license.SkuId);

        if (availableGroups == null || availableGroups.Count == 0)
            return items;

        // Adds provider groups whose GroupName is not in the result set, compared with
        // case-sensitive equality. For example, result {A} and available {A, B} add only B as
        // false.
        var unmatched = availableGroups.Where(avail => policyResultGroups.Count == 0 || !policyResultGroups.Any(r => r.GroupName == avail.GroupName)).Select(group => new SecurityGroupInfo(group, false));
        items.AddRange(unmatched);


        return items;
    }

    public ResultObject AddResourceGroup(int itemId, O365ResourceGroup resourceGroup)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }

        // Thin pass-through. The provider result is returned unchanged and no local state is
        // written.
        var result = Providers.Office365.O365.AllocateResorceGroup(org.OrganizationId, resourceGroup);
        return result;
    }

    public ResultObject DeleteResourceGroup(int itemId, string resourceGroupId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }

        // Removal is also a pass-through, keyed by the provider's resource group id.
        var result = Providers.Office365.O365.DeallocateResorceGroup(org.OrganizationId, resourceGroupId);
        return result;
    }

    #region Groups memberships
    public O365ResourceGroupMembership[] GetResourceGroupMemberships(int itemId, int accountId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // The provider returns only group and account ids. The names come from a second call that
        // lists all groups.
        var references = Providers.Office365.O365.GetResourceGroupMemberships(org.OrganizationId, accountId);
        var groups = GetExistingResourceGroups(itemId);

        var memberships = references.ConvertAll(m => new O365ResourceGroupMembership
        {
            GroupId = m.GroupId,
            GroupName = groups.Find(g => g.GroupId == m.GroupId)?.DisplayName,
            AccountId = m.AccountId
        });

        return [.. memberships];
    }

    public ResultObject AddResourceGroupMemberships(int itemId, int accountId, int[] groupIds)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // Makes the account's memberships match groupIds exactly. For example, current {1,2} and
        // requested {2,3} remove 1, add 3 and leave 2 alone. An empty groupIds removes every
        // membership.
        var memberships = GetResourceGroupMemberships(itemId, accountId);
        foreach (var m in memberships)
        {
            if (Array.Exists(groupIds, g => g == m.GroupId))
                continue;
            // Stops at the first failed removal and returns its result. Changes already made are
            // not undone, and no additions are attempted.
            var removeResult = Providers.Office365.O365.RemoveResourceGroupMembership(org.OrganizationId, m.GroupId, m.AccountId);
            if (!removeResult.IsValid)
                return removeResult;
        }

        foreach (var g in groupIds)
        {
            // memberships is the snapshot taken before the removals, so the add step compares
            // against the original set.
            if (Array.Exists(memberships, m => m.GroupId == g))
                continue;
            var addResult = Providers.Office365.O365.AddResourceGroupMembership(org.OrganizationId, g, accountId);
            if (addResult.IsValid)
                continue;
            // The first failed addition is returned. Earlier removals and additions stay in
            // effect.
            return addResult;
        }
        return new ResultObject() { IsSuccess = true };
    }
    #endregion
    #endregion

    #region Service Statistics.

    public List<O365LicenseStatisticsItem> GetO365LicenseStatisticsItems(int itemId, int top, string filter)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        // Two provider calls: one for the subscriptions and one for the subscribed SKUs.
        // O365Utils.ToLicenseItems joins them and applies top and filter.
        var subscriptions = Providers.Office365.O365.GetSubscriptions(org.OrganizationId);
        var licenseSkus = Providers.Office365.O365.GetSubscribedSkus(org.OrganizationId);

        var list = O365Utils.ToLicenseItems(subscriptions, licenseSkus, top, filter);

        return list;
    }
    #endregion

    #region Service extra
        #region Subscriptions.
    /// <summary>
    /// Private helper for the obsolete public overload. It throws when the organization is missing,
    /// and otherwise returns the raw provider subscriptions.
    /// </summary>
    private List<MosSubscription> GetSubscriptions(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }
        var items = Providers.Office365.O365.GetSubscriptions(org.OrganizationId);
        return items;
    }

    public MosSubscriptionExtra? GetSubscriptionExtra(int itemId, string id)
    {
        // A null or empty id is rejected with ArgumentNullException before any lookup runs.
        if (string.IsNullOrEmpty(id))
            throw new ArgumentNullException(nameof(id));

        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }

        var item = Providers.Office365.O365.GetSubscription(org.OrganizationId, id);
        if (item is null)
            throw new EnterpriseServerBaseException($"Subscription '{id}' not found");

        // Fetches the product license for the subscription's SKU so that ToExtra can fill in the
        // license details.
        var license = Providers.Office365.O365.GetProductLicense(org.OrganizationId, item.SkuId);

        var extra = item.ToExtra(license);

        using var db = new EnterpriseServerContext();

        // Looks the offer up in the local O365Offers table by OfferId. If no row exists, the
        // fallback below copies the provider's OfferName into every name field, so the name is
        // left unchanged.
        var offer = db.O365Offers.FirstOrDefault(o => o.OfferId == extra.OfferId)?.ToOffer()!;

        offer ??= new O365Offer
        {
            OfferId = extra.OfferId,
            Name = extra.OfferName,
            DisplayName = extra.OfferName,
            DisplayNameExtra = extra.OfferName
        };

        // The returned OfferName is the offer's DisplayNameExtra, not the provider's original
        // offer name.
        extra.OfferName = offer.DisplayNameExtra;

        // Update DB.
        if (!db.O365Subscriptions.Any(s => s.Id == id))
        {

            // This read also records the subscription locally the first time it is seen, unmanaged
            // and with OpportunityId 0. A row that already exists is not updated.
            var localSubscription = new O365SubscriptionsEntity
            {
                Id = extra.Id,
                OfferName = extra.OfferName,
                IsCmsManaged = false,
                OpportunityId = 0,
                ItemId = itemId
            };

            db.O365Subscriptions.Add(localSubscription);
            db.SaveChanges();
        }

        // Passing itemId 0 makes every copied license disabled, which does not affect the count.
        // AssignedLicenses is the number of organization license rows with the subscription's SKU.
        var licenses = GetOrganizationUserLicenses(org, 0);
        extra.AssignedLicenses = licenses.Count(l => l.SkuId == extra.SkuId);


        return extra;
    }



    public List<MosSubscriptionExtra> GetSubscriptionsExtra(int itemId, string termAndBilling)
    {
        // Null is rejected. An empty string turns off the filter and returns every subscription.
        if (termAndBilling is null)
            throw new ArgumentNullException(nameof(termAndBilling));

        var org = GetOrganization(itemId);
        if (org is null)
        {
            throw new EnterpriseServerBaseException("Organization not found");
        }

        var subs = Providers.Office365.O365.GetSubscriptions(org.OrganizationId);

        // Each subscription is converted with this controller's context. Matching against the
        // one-element array amounts to a case-insensitive comparison of TermAndBilling, so
        // "monthly" matches "Monthly".
        var subsExtra = subs
            .ConvertAll(s => s.ToSubscriptionExtra(this))
            .Where(s =>
                termAndBilling.Length == 0
                || new string[] { ((MosSubscription)s).TermAndBilling }.Contains(termAndBilling, StringComparer.InvariantCultureIgnoreCase))
            .ToList();

        return subsExtra;
    }

    #region Opportunity CRM.
    public Task<O365Opportunity[]> GetOpportunitiesAsync(int itemId, int accountId)
    {
        // A non-positive accountId throws before any database work.
        if (accountId <= 0)
            throw new ArgumentOutOfRangeException(nameof(accountId), $"{nameof(accountId)} should be greater than zero.");

        using var db = new EnterpriseServerContext();

        // Runs synchronously and returns an already completed task. The opportunities are selected
        // by accountId alone.
        var entity = db.O365SubscriptionOpportunities
            .Where(o => o.AccountId == accountId)
            .Select(o => o.ToEntity())
            .ToArray();

        return Task.FromResult(entity);
    }

    public async ValueTask<O365Opportunity> AddOpportunityAsync(O365Opportunity opportunity)
    {
        ArgumentNullException.ThrowIfNull(opportunity);

        // PsaIntegration does the work and receives this controller. A null result is passed on to
        // the caller unchanged.
        var res = await PsaIntegration.AddO365SubscriptionOpportunityAsync(this, opportunity).ConfigureAwait(false);

        return res!;
    }

    public async Task<bool> UpdateOpportunityAsync(O365Opportunity opportunity)
    {
        ArgumentNullException.ThrowIfNull(opportunity);

        // Uses the same delegation as AddOpportunityAsync, with the result taken from the PSA
        // integration.
        var res = await PsaIntegration.UpdateO365SubscriptionOpportunityAsync(this, opportunity).ConfigureAwait(false);

        return res!;
    }

    public Task<bool> RemoveOpportunityAsync(int opportunityId)
    {
        if (opportunityId <= 0)
            throw new ArgumentOutOfRangeException(nameof(opportunityId), $"{nameof(opportunityId)} Opportunity Id should be greater than zero");

        using var db = new EnterpriseServerContext();

        // Find looks the row up by primary key. A missing id throws KeyNotFoundException, so the
        // method either returns true or throws.
        var entity = db.O365SubscriptionOpportunities.Find(opportunityId)
            ?? throw new KeyNotFoundException($"Opportunity with Id '{opportunityId}' not found");

        db.O365SubscriptionOpportunities.Remove(entity);
        db.SaveChanges();

        return Task.FromResult(true);
    }

    #endregion
    #region Subscriptions.
    /// <summary>
    /// Applies one queued payload. For each entry it makes sure a local subscription row exists,
    /// flags it for ConnectWise sync, and adds or deletes the account link row. A null list does
    /// nothing.
    /// </summary>
    private async Task AddOrRemoveSubscriptions(int itemId, int accountId, List<MosSubscriptionForOrg> subscriptionForOrg)
    {
        if (subscriptionForOrg == null)
            return;

        using var db = new EnterpriseServerContext();

        foreach (var subscriptionFO in subscriptionForOrg)
        {

            // Subscription must be non-null, or the lookup throws. The row is loaded as a tracked
            // entity, so the flag changes below are saved later by SaveChanges.
            var subscriptionEntity = await db.O365Subscriptions
                .FirstOrDefaultAsync(s => s.Id == subscriptionFO.Subscription!.Id)
                .ConfigureAwait(false);

            var isNew = subscriptionEntity is null;

            subscriptionEntity ??= new O365SubscriptionsEntity
            {
                Id = subscriptionFO.Subscription.Id,
                OfferName = subscriptionFO.Subscription.OfferName,
                IsCmsManaged = false,
                OpportunityId = null,
                ItemId = itemId
            };

            subscriptionEntity.NeedConnectWiseUpdate = true;
            // A completion date that was never set defaults to DateTime.MaxValue. A date already
            // stored is kept.
            subscriptionEntity.CompletionDate ??= DateTime.MaxValue;

            if (isNew)
            {
                db.O365Subscriptions.Add(subscriptionEntity);
                // A new subscription is saved first, so the link row added next refers to a stored
                // subscription.
                await db.SaveChangesAsync().ConfigureAwait(false);
            }

            var subscriptionAccountEntity = new O365SubscriptionAccountsEntity
            {
                AccountId = accountId,
                SubscriptionId = subscriptionEntity.Id,
                AssignedLicenses = subscriptionFO.AssignedLicenses
            };
            // To remove, a new object is attached as Deleted, which deletes the row by its key
            // values without loading it first.
            if (subscriptionFO.ToRemove)
                db.Entry(subscriptionAccountEntity).State = EntityState.Deleted;
            else
                await db.O365SubscriptionAccounts.AddAsync(subscriptionAccountEntity);
            // Saves once per entry. If a later entry fails, the rows already saved for earlier
            // entries stay.
            db.SaveChanges();
        }
    }
    #endregion

    #region Extra License Assignments.
    public async Task<BackgroundTaskResult> AddBackgroundTaskToProcessO365SubscriptionsAsync(int itemId, List<MosSubscriptionForOrg> subscriptionForOrg)
    {
        // Returns invalid, with "Subscriptions" as the message, when a task for this item is
        // already queued. No new payload is stored in that case.
        if (BackgroundTask.Tasks.Exists(SubscriptionTaskPredicate(itemId)))
        {
            // already exists in the queue
            return new BackgroundTaskResult { IsValid = false, Message = "Subscriptions" };
        }
        // Creates the shared dispatcher task, which runs SubscriptionProcessStarted, only when
        // none is queued yet.
        if (!BackgroundTask.Tasks.Exists(SingleBackgroundTaskPredicate()))
        {
            await BackgroundTask.CreateTaskAsync(
                SingleBackgroundTaskPredicate(),
                this.GetType().FullName!,
                nameof(SubscriptionProcessStarted),
                TaskManager.UserId,
                0,
                null,
                BackgroundTask.Name
            ).ConfigureAwait(false);
        }

        // Queues the per-item task for AddOrRemoveSubscriptions, carrying itemId.
        var task = await BackgroundTask.CreateTaskAsync(
            SubscriptionTaskPredicate(itemId),
            this.GetType().FullName!,
            nameof(AddOrRemoveSubscriptions),
            TaskManager.UserId,
            itemId,
            null,
            null
        ).ConfigureAwait(false);

        if (task == null)
        {
            return new BackgroundTaskResult { IsValid = false, Message = "Subscriptions process failed" };
        }

        //store subscription and secondary data in task items
        BackgroundTask.TaskStartedData[BackgroundTaskDataKey] = subscriptionForOrg;

        // The payload is stored under BackgroundTaskDataKey before InitWorkerTaskAsync is called.
        await BackgroundTask.InitWorkerTaskAsync().ConfigureAwait(false);
        // run working task
        var result = new BackgroundTaskResult { IsValid = true };
        return result;
    }


    public async Task SubscriptionProcessStarted()
    {
        // The try and finally sit inside the Wait(0) branch, so Release runs only for the caller
        // that got the semaphore. Any other caller returns at once and does nothing.
        if (locker.Wait(0))
            try
            {
                // Process tasks.
                var taskProcessed = new List<BackgroundTask>();

                var watch = new Stopwatch();

                // Process the queue.
                var tasks = BackgroundTask.Tasks
                    .Where(t => t != null && t.MethodName == nameof(AddOrRemoveSubscriptions))
                    .ToList();

                // taskRoutine starts as the number of queued tasks and counts down the ConnectWise
                // sync loop below.
                var taskRoutine = tasks.Count;

                foreach (var task in tasks)
                {
                    // Process task.
                    watch.Reset();
                    watch.Start();

                    // Sets the shared item id from the task's PackageId, then reads it back
                    // through BackgroundTask.ItemId.
                    await BackgroundTask.SetItemIdAsync(task.PackageId).ConfigureAwait(false);
                    await BackgroundTask.StartThreadTaskAsync().ConfigureAwait(false);
                    var itemId = BackgroundTask.ItemId;
                    // Every task in this run reads the same payload slot, so they all apply the
                    // most recently stored list.
                    var subscriptionForOrg = (List<MosSubscriptionForOrg>)BackgroundTask.TaskStartedDataGet(BackgroundTaskDataKey)!;
                    await AddOrRemoveSubscriptions(itemId, task.AccountId, subscriptionForOrg).ConfigureAwait(false);
                    var prefix = $"{nameof(Office365LicensesController)}.{nameof(AddOrRemoveSubscriptions)}";

                    Debug.WriteLine($">>> {prefix} completed in {watch.Elapsed.TotalSeconds:f2}s");

                    // Process all task iterations above..
                    do
                    {
                        // This is a do-while on taskRoutine-- > 0. With 3 tasks, the first task
                        // runs the sync 4 times (checks at 3, 2, 1 and 0) and leaves taskRoutine
                        // at -1, so each later task syncs once, 6 runs in total.
                        await ConnectWiseController.UpdateO365SubscriptionsAsync().ConfigureAwait(false);
                    } while (taskRoutine-- > 0);


                    // Processed tasks need to be deleted.
                    if (watch.Elapsed.TotalSeconds <= 1)
                    {
                        taskProcessed.Add(task);
                    }
                }
                // Remove all processed tasks;
                BackgroundTask.Tasks.RemoveAll(task => taskProcessed.Contains(task));
            }
            catch (Exception ex)
            {
                // The exception is logged to the debug output and rethrown, and the finally block
                // still completes the task and releases the semaphore.
                var errorMessage = $">>> Subscriptions update processed with errors:\r\n {ex}.";
                Debug.WriteLine(errorMessage);
                throw;
            }
            finally
            {
                await BackgroundTask.CompleteTaskAsync().ConfigureAwait(false);
                // Release Singleton Task.
                locker.Release();
            }
    }
    #endregion
    #endregion
    #endregion

    #region Utils.
    private static List<OrganizationUser> GetUsers(int[] accountIds)
    {
        // A null array throws. An empty array gives an empty list, with no exception.
        ArgumentNullException.ThrowIfNull(accountIds);

        using var db = new EnterpriseServerContext();

        // Returns only active accounts, ordered by AccountName, and mapped into OrganizationUser
        // in the projection.
        var users = db.Accounts
            .Where(account => accountIds.Contains(account.AccountId) && account.IsActive)
            .OrderBy(account => account.AccountName)
            .Select(u => u.ToOrganizationUser())
            .ToList();

        return users;
    }


    private Organization? GetOrganization(int itemId)
    {
        // Get first license.
        using var db = new EnterpriseServerContext();
        // Any license row for the item selects the organization. There is no ordering, so the
        // database picks the row when several exist. AsNoTracking fits because the row is only
        // read.
        var orgLicense = db.O365UserLicenses
            .AsNoTracking()
            .FirstOrDefault(ul => ul.ItemId == itemId);

        if (orgLicense is null)
            throw new EnterpriseServerBaseException("The Organization hasn't any license");

        // Throws when the provider does not know the organization. The message names the license
        // row's AccountId.
        var result = Providers.Office365.O365.GetOrganization(orgLicense.OrganizationId);
        if (result is null)
            throw new EnterpriseServerBaseException($"Organization not found in SPP for AccountId:{orgLicense.AccountId}");

        var org = result.ToOrganization(SystemSettings.BrandName, SystemSettings.MasterAdmins, SystemSettings.UserDomainsEducation, SystemSettings.DefaultDomain)!;

        // Must run before the group and license steps: it sets org.SkuId, which the group lookup
        // uses, and org.DisplayName, which GetLicenses uses for its fallback license.
        org = AddLicenseToOrganization(org, itemId, orgLicense.AccountId);


        var groups = GetGroupsFromAvailableLicenses(org, itemId);

        // When every group source comes back empty, org.Groups keeps the value it had after
        // ToOrganization.
        if (groups is not null)
            org.Groups = SecurityGroupUtils.GetSecurityGroups(groups);

        var (licenses, availableLicences) = GetLicenses(org, itemId);

        org.O365UserLicenses = licenses;
        org.AvailableLicences = availableLicences;

        // The usage location comes from the account on the selected license row.
        org.UsageLocation = Providers.Office365.O365.GetUserUsageLocation(orgLicense.AccountId);

        return org;
    }

    private List<OrganizationUser> GetRawO365Accounts(int itemId, bool includeNotExistingInExchange)
    {
        // Primary and secondary accounts are joined into one list. Room and equipment mailboxes
        // from the second query are the ones that can get an extra Office 365 check below.
        var primaryAccounts = PackageController.GetRawPackageAccounts(itemId, UserAccountFilter.ExchangeO365User);
        var secondaryAccounts = PackageController.GetRawPackageAccounts(itemId, UserAccountFilter.RoomAndEquipmentMailboxes);
        primaryAccounts.AddRange(secondaryAccounts);

        var org = GetOrganization(itemId);

        var organizationId = org is null ? null : org!.OrganizationId;

        foreach (var user in primaryAccounts)
        {
            // Any account that is not a room or equipment mailbox is flagged as an Office 365
            // account without a lookup.
            if (user.AccountType != ExchangeAccountType.RoomMailbox && user.AccountType != ExchangeAccountType.EquipmentMailbox)
            {
                user.IsO365Account = true;
                continue;
            }

            // additionally check whether account exists in Office 365
            // to detect additional room/equipment mailboxes
            if (!includeNotExistingInExchange && org is not null)
                user.IsO365Account = IsUserExistsInOffice365(organizationId!, user.AccountName!);
        }

        return primaryAccounts;
    }

    private static bool IsUserExistsInOffice365(string organizationId, string userPrincipalName)
    {
        var existingUsers = Providers.Office365.O365.GetUsers(organizationId);
        // Compares ExternalId with the UPN, ignoring case under the current culture.
        return existingUsers.Any(u => u.ExternalId.Equals(userPrincipalName, StringComparison.CurrentCultureIgnoreCase));
    }


    private List<O365UserLicense> GetRawO365Licenses(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org is null)
        {
            // Empty list when no organization is resolved, although GetOrganization itself throws
            // for a missing license or organization.
            return [];
        }

        return org.GrouppedLicenses;
    }

    private O365Plan? ConvertToLicensePlan(List<O365UserLicense> availableLicenses)
    {
        // Finds the license for the Advanced suite SKU. Single() throws if the helper does not
        // hold exactly one entry.
        var license = availableLicenses.Find(r => r.SkuId == MicrosoftOnlineServicesHelper.Office365AdvancedSuite.Single().SkuId);
        if (license is null)
            return null;

        // OrganizationName drops the ".onmicrosoft.com" suffix, so "example.onmicrosoft.com"
        // becomes "example".
        var plan = new O365Plan
        {
            AccountId = license.AccountId,
            SkuId = license.SkuId,
            DisplayName = license.DisplayName,
            OrganizationName = license.OrganizationName.Replace(".onmicrosoft.com", ""),
            ServicePlans = license.ServicePlans.ConvertAll(x => new O365ServicePlan()
            {
                ServicePlanId = x.ServicePlanId,
                ServicePlanName = x.ServicePlanName,
                Status = x.Status,
                AppliesTo = x.AppliesTo,
                LocalAppliesTo = x.LocalAppliesTo,
                DisplayedMessage = x.DisplayedMessage,
            }),
            TotalUnits = license.ServicePlans.Count > 0 ? license.ServicePlans.First().Quantity : 0
        };

        return plan;
    }


    [Obsolete($"Use {nameof(Office365LicensesController)}.{nameof(GetSubscriptionsExtra)}")]
    public List<MosSubscriptionExtra> GetSubscriptions(int itemId, Guid partnerGuid, string offerId)
    {
        // Guid.Empty counts as missing and throws ArgumentNullException.
        if (partnerGuid == Guid.Empty)
            throw new ArgumentNullException(nameof(partnerGuid));
        if (offerId is null)
            throw new ArgumentNullException(nameof(offerId));

        var subscriptionsItems = GetSubscriptions(itemId);

        // Keeps subscriptions paid by partnerGuid with a matching OfferId, ignoring case, that are
        // active, suspended or on trial.
        var result = (from s in subscriptionsItems
                      where s.Payer == partnerGuid && string.Equals(s.OfferId, offerId, StringComparison.OrdinalIgnoreCase) && (s.State == MosSubscriptionState.Active || s.State == MosSubscriptionState.Suspended || s.IsTrial)
                      let extra = s.ToSubscriptionExtra(this)
                      select extra).ToList();

        return result;
    }

    public List<OrganizationUser> GetUsersDomains(int itemId, int[] accountIds)
    {
        // Only active selected accounts are checked. They are compared against every O365 account
        // in the item, with room and equipment mailboxes checked in Office 365.
        var accounts = GetUsers(accountIds);
        var allUsers = GetO365Accounts(itemId, false);

        // Check for duplicates.
        foreach (var account in accounts)
        {
            // A match is another account with the same Email, compared case-sensitively. If
            // accounts 4 and 7 share an email, each lists the other and HasMatchingMailboxes is
            // true.
            account.MatchingAccounts = allUsers.Where(x => x.Email == account.Email && x.AccountId != account.AccountId).ToArray();
            account.HasMatchingMailboxes = account.MatchingAccounts.Length != 0;
        }

        return accounts;
    }

    public Organization UpdateOrganizationDetails(int itemId)
    {
        Organization? org = null;
        // The provider is queried with the package service id rather than with a license row's
        // OrganizationId. When nothing is found, null is returned.
        var info = Providers.Office365.O365.GetOrganization(PackageController.GetPackageServiceId(itemId));
        if (info is not null)
        {
            org = info.ToOrganization(SystemSettings.BrandName, SystemSettings.MasterAdmins, SystemSettings.UserDomainsEducation, SystemSettings.DefaultDomain);
            var licenses = GetRawO365Licenses(itemId);
            // Replaces the license lists: AvailableLicences is emptied and O365UserLicenses gets
            // only SkuId and DisplayName pairs.
            org!.AvailableLicences = [];
            org.O365UserLicenses = [.. licenses.Select(r => new O365UserLicense
            {
                SkuId = r.SkuId,
                DisplayName = r.DisplayName
            })];

            foreach (var user in org.Users)
            {
                // Each user's AccountId comes from the first license whose Upn equals the user's
                // UPN, or 0 when none matches.
                user.AccountId = licenses.Find(r => r.Upn == user.UserPrincipalName)?.AccountId ?? 0;
            }
        }
        return org!;
    }




    #region License and Organization.
    private Organization AddLicenseToOrganization(Organization org, int itemId, int accountId)
    {
        // Only the account's first license is used. An account with no licenses stops the whole
        // organization lookup with an exception.
        var license = Providers.Office365.O365.GetUserLicenses(org.OrganizationId, accountId).FirstOrDefault();

        if (license == null)
            throw new EnterpriseServerBaseException("License not found");

        var licenseInfo = new O365UserLicense { ItemId = itemId, Enabled = true }
            .ApplyFromLicense(license, Providers.Office365.O365.GetAccountByName(org.DefaultDomain, license.Upn!, license.SkuId));

        // Only SkuId and DisplayName are copied to the organization. The rest of licenseInfo is
        // dropped.
        org.SkuId = licenseInfo.SkuId;
        org.DisplayName = licenseInfo.DisplayName;

        return org;
    }

    /// <summary>
    /// Tries three group sources in order: the provider groups for the organization's SKU; all
    /// resource groups, used only when a default license for the SKU exists; and finally package
    /// settings. Null means there are no settings either.
    /// </summary>
    private List<SecurityGroupInfo>? GetGroupsFromAvailableLicenses(Organization org, int itemId)
    {
        // Get groups from available licenses.
        var licenses = Providers.Office365.O365.GetAvailableResourceGroups(org.OrganizationId, org.SkuId);
        if (licenses != null && licenses.Count > 0)
            return licenses.Select(ug => new SecurityGroupInfo(new O365ResourceGroup
            {
                GroupName = ug.GroupName,
                Description = ug.Description,
                Locked = ug.Locked,
                Assigned = ug.Assigned,
                DisplayName = ug.DisplayName,
                Mailbox = ug.Mailbox,
                Email = ug.Email,
                GroupId = ug.GroupId,
                Status = ResourceGroupStatus.Unknown
            })).ToList();

        // Get groups from all available licenses.
        var groups = Providers.Office365.O365.GetResourceGroups(org.OrganizationId);
        var defaultLicense = Providers.Office365.O365.GetDefaultOrganizationLicenseBySkuId(org.OrganizationId, org.SkuId);
        if (groups != null && groups.Count > 0 && defaultLicense != null)
            return groups.Select(ug => new SecurityGroupInfo(new O365ResourceGroup
            {
                GroupName = ug.DisplayName,
                Description = ug.Description,
                Locked = ug.Locked,
                Assigned = ug.Assigned,
                DisplayName = ug.DisplayName,
                Mailbox = ug.Mailbox,
                Email = ug.Email,
                GroupId = ug.GroupId,
                Status = ResourceGroupStatus.Unknown
            })).ToList();

        var localSettings = PackageController.GetPackageServiceSettings(itemId);
        if (localSettings == null || localSettings.Settings == null || localSettings.Settings.Count == 0)
            return null;

        var userGroupsList = new List<O365ResourceGroup>();
        foreach (var s in localSettings.Settings.AllKeys)
        {
            // Only setting keys that start with "User" are read, ignoring case.
            if (string.IsNullOrEmpty(s) || !s.StartsWith("User", StringComparison.OrdinalIgnoreCase) || s.Length <= 2)
                continue;

            var val = localSettings.Settings[s];

            // The value must contain ';'. For example, "Sales;Sales team" gives GroupName "Sales"
            // and Description "Sales team", and anything after a second ';' is ignored.
            if (string.IsNullOrEmpty(val) || !val.Contains(';'))
                continue;

            var vals = val.Split(';');

            userGroupsList.Add(new O365ResourceGroup
            {
                Id = s[^1],
                GroupName = vals[0],
                Description = vals[1]
            });
        }
        // Only GroupName and Description come from the setting. Locked, Mailbox, Email and GroupId
        // are fixed to false or null, and Status is not set here.
        return userGroupsList.Select(ug => new SecurityGroupInfo(new O365ResourceGroup
        {
            GroupName = ug.GroupName,
            Description = ug.Description,
            Locked = false,
            DisplayName = ug.DisplayName,
            Mailbox = null,
            Email = null,
            GroupId = null
        })).ToList();
    }

    private List<O365UserLicense> GetOrganizationUserLicenses(Organization org, int itemId)
    {
        // Create licenses list from org licenses
        var licenses = new List<O365UserLicense>();

        foreach (var license in org.O365UserLicenses)
        {
            // Enabled is true only for a non-zero itemId, and each copy takes the organization's
            // UPN domain as its name.
            var l = new O365UserLicense
            {
                Enabled = itemId != 0,
                ItemId = itemId,
                OrganizationName = org.UserPrincipalDomain
            };
            // The return value of ApplyFromO365UserLicense is discarded, and l itself is added to
            // the list.
            _ = l.ApplyFromO365UserLicense(license);
            licenses.Add(l);
        }
        return licenses;
    }

    private (List<O365UserLicense>, List<O365UserLicense>) GetLicenses(Organization org, int itemId)
    {
        // Create licenses list from org licenses
        var licenses = GetOrganizationUserLicenses(org, itemId);

        // Get all organization licenses.
        var organizationLicenses = Providers.Office365.O365.GetO365Licenses(org.OrganizationId);

        // When the provider has no licenses, a placeholder for the Advanced suite is added, using
        // the organization's AccountId and DisplayName.
        if (organizationLicenses.Count == 0)
        {
            organizationLicenses.Add(new InstallOrganizationLicense
            {
                AccountId = org.AccountId,
                SkuId = MicrosoftOnlineServicesHelper.Office365AdvancedSuite.Single().SkuId,
                DisplayName = org.DisplayName
            });
        }
        // Get all organization licenses not attached to the account.
        var availableLicenses = new List<InstallOrganizationLicense>();

        foreach (var lic in organizationLicenses)
        {
            // A provider license counts as available only when no organization license has its
            // SkuId. For example, organization {A} and provider {A, B} give available {B}.
            if (licenses.Exists(l => l.SkuId == lic.SkuId))
                continue;

            availableLicenses.Add(lic);
        }

        var availableLicenceList = availableLicenses.Select(availLicense => new O365UserLicense
        {
            ItemId = itemId,
            OrganizationName = org.UserPrincipalDomain,
            Enabled = itemId != 0,
            AccountId = availLicense.AccountId,
            SkuId = availLicense.SkuId,
            DisplayName = availLicense.DisplayName
        }).ToList();
        return (licenses, availableLicenceList);
    }
    #endregion



    #region Data mismatch.

    public List<LicenseMismatchSku> GetMismatchSkus(int itemId)
    {
        var org = GetOrganization(itemId);
        if (org == null)
            throw new EnterpriseServerBaseException("Organization not found");

        // Without local license rows, the provider's subscribed SKUs are returned with no
        // organization entries.
        if (org.AllLicenses == null || org.AllLicenses.Count == 0)
            return Providers.Office365.O365.GetO365SubscribedLicenses(org.OrganizationId).ConvertAll(s => new LicenseMismatchSku(s.SkuId, s.DisplayName!, s.AvailableUnits, s.PrepaidUnits));

        // Groups local rows by SKU, name and unit counts. The same SKU with different unit counts
        // forms separate groups, each listing its item and account pairs.
        var list = org.AllLicenses
            .Select(l => new
            {
                l.SkuId,
                l.DisplayName,
                l.AvailableUnits,
                l.PrepaidUnits,
                l.AccountId,
                l.ItemId,
            })
            .GroupBy(l => new { l.SkuId, l.DisplayName, l.AvailableUnits, l.PrepaidUnits })
            .Select(r => new LicenseMismatchSku(r.Key.SkuId, r.Key.DisplayName!, r.Key.AvailableUnits, r.Key.PrepaidUnits, r.ToList().ConvertAll(l => new LicenseMismatchOrganization(l.ItemId, org.OrganizationId, org.Name!, l.AccountId))));
        var skus = Providers.Office365.O365.GetO365SubscribedLicenses(org.OrganizationId).ConvertAll(s => new LicenseMismatchSku(s.SkuId, s.DisplayName!, s.AvailableUnits, s.PrepaidUnits));

        foreach (var l in list)
        {
            // Provider SKUs come first. A local group is added only when its SkuId, ignoring case,
            // is missing from them, so each added group is a SKU with no provider subscription.
            if (skus.Count > 0 && skus.Exists(s => s.SkuId.EqualsCI(l.SkuId)))
                continue;
            skus.Add(l);
        }

        return skus;
    }

    public List<LicenseMismatchSku> GetMismatchSkus(int itemId, Guid? partnerGuid, string? offerId)
    {
        // Null throws, naming partnerGuid first when both are missing.
        if (partnerGuid == null || offerId == null)
            throw new ArgumentNullException(partnerGuid == null ? nameof(partnerGuid) : nameof(offerId));

        var org = GetOrganization(itemId);
        if (org == null)
            throw new EnterpriseServerBaseException("Organization not found");

        // The base list uses the same filter as the obsolete GetSubscriptions: payer, offer id
        // ignoring case, and active, suspended or trial state. Each match is then turned into a
        // mismatch SKU.
        var symmetricDifference = Providers.Office365.O365.GetSubscriptions(org.OrganizationId)
            .Where(s => s.Payer == partnerGuid && string.Equals(s.OfferId, offerId, StringComparison.OrdinalIgnoreCase) &&
            (s.State == MosSubscriptionState.Active || s.State == MosSubscriptionState.Suspended || s.IsTrial))
            .Select(s => s.ToMosSubscriptionExtra(this)!)
            .ToList()
            .ConvertAll(s => s.ToLicenseMismatchSku());

        if (org.AllLicenses == null || org.AllLicenses.Count == 0)
            return symmetricDifference;

        // Same grouping as the one-argument overload, but groups with zero available or zero
        // prepaid units are dropped.
        List<LicenseMismatchSku> list = org.AllLicenses
            .Select(l => new
            {
                l.SkuId,
                l.DisplayName,
                l.AvailableUnits,
                l.PrepaidUnits,
                l.AccountId,
                l.ItemId,
            })
            .GroupBy(l => new { l.SkuId, l.DisplayName, l.AvailableUnits, l.PrepaidUnits })
            .Select(r => new LicenseMismatchSku(r.Key.SkuId, r.Key.DisplayName!, r.Key.AvailableUnits, r.Key.PrepaidUnits, r.ToList().ConvertAll(l => new LicenseMismatchOrganization(l.ItemId, org.OrganizationId, org.Name!, l.AccountId))))
            .Where(l => l.AvailableUnits != 0 && l.PrepaidUnits != 0)
            .ToList();

        foreach (var l in list)
        {
            // A local group is appended only when its SKU, ignoring case, is not already in the
            // subscription-based list.
            if (symmetricDifference.Exists(s => s.SkuId.EqualsCI(l.SkuId)))
                continue;
            symmetricDifference.Add(l);
        }

        return symmetricDifference;
    }
    #endregion
    #endregion
}
