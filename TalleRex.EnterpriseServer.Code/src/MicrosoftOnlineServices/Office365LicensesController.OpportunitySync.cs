/*
 * Reconciles the licenses stored locally for each O365 user with those the Microsoft Online
 * Services proxy reports, and links expiring subscriptions to ConnectWise opportunities.
 * SyncUsersO365LicensesAsync loads the organization, its O365 users and its settings. It fetches
 * remote licenses once for everyone, then for each user runs the logging, repair, add and remove
 * helpers in a fixed order before refreshing the identity protection settings.
 * CreateOrUpdateOpportunityAsync finds a stored opportunity by subscription id plus end date,
 * creates one in ConnectWise and in the database only when none exists, then attaches the fetched
 * report to the object it was given.
 */
using System.Diagnostics;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class Office365LicensesController : IOffice365LicensesController
{
    #region Methods

    /// <summary>
    /// A null accountIds means every O365 user is processed; otherwise only the listed accounts
    /// are. The result fails only when the organization is missing or an exception other than
    /// cancellation is caught.
    /// </summary>
    public async Task<ResultObject> SyncUsersO365LicensesAsync(int itemId, int[] accountIds, bool extendedLogging, UserInfo selectedUser)
    {
        ResultObject result = new ResultObject
        {
            IsSuccess = true
        };
        // The task is disposed in the finally block on every path, including the early return and
        // cancellation.
        RunningBackgroundTask task = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SYNC_USERS_O365_LICENSES");

        try
        {
            Organization organization = _organizationController.Value.GetOrganization(itemId);

            if (organization is null)
            {
                result.IsSuccess = false;
                result.AddError("", new NullReferenceException(OrganizationNotFound));

                return result;
            }

            // Only users flagged as O365 accounts are sent to the remote query and walked in the
            // loop.
            OrganizationUser[] users = (await _organizationController.Value.GetOrganizationAllUsers(itemId)).Where(x => x.IsO365Account).ToArray();
            OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);

            // A zero service id, null settings or a tenant id without a value skip all work and
            // leave the result marked successful.
            if (serviceId != 0)
            {
                if (organizationO365Settings is not null)
                {
                    if (organizationO365Settings.TenantId.HasValue)
                    {
                        MicrosoftOnlineServicesProxy mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId, itemId);
                        Stopwatch sw = Stopwatch.StartNew();
                        // One call returns remote licenses for all users, and they are filtered
                        // per user below, so the remote side is queried once per sync rather than
                        // once per user.
                        O365UserLicense[] remoteLicenses = mos.GetUsersO365LicensesExtra(users, organizationO365Settings);
                        _taskManager.Write($"'{organization.Name}' mos.GetUsersO365LicensesExtra: {sw.ElapsedMilliseconds:N0}ms");
                        sw.Reset();
                        O365Offer[] offers = _microsoftOnlineServicesController.Value.GetO365Offers();

                        foreach (OrganizationUser user in users)
                        {
                            // Lets the running task be interrupted between users, before any of
                            // that user's changes.
                            _taskManager.InterruptionPoint();

                            // For example, with accountIds [5, 9] and AccountId 7, TrueForAll
                            // finds no match and the user is skipped; an empty array skips every
                            // user.
                            if (accountIds is not null && Array.TrueForAll(accountIds, id => id != user.AccountId)) continue;

                            // Matching against this local list is by SkuId, so a remote license
                            // whose SkuId already exists locally is not added again.
                            List<O365UserLicense> localLicenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, user.AccountId, false, false);
                            // remote licenses assigned to user
                            O365UserLicense[] remoteUserEntryLicenses = remoteLicenses.Where(l => l.AccountId == user.AccountId).ToArray();
                            // remote licenses with no equals in local licenses
                            O365UserLicense[] remoteLicensesToUpdate = remoteUserEntryLicenses.Where(rl => localLicenses.TrueForAll(ll => ll.SkuId != rl.SkuId)).ToArray();

                            // The helpers all work on the localLicenses list read above, in this
                            // order; the remove step compares that list with
                            // remoteUserEntryLicenses.
                            ExtendedLoggingIfRequired(extendedLogging, localLicenses, remoteUserEntryLicenses, result, user);
                            RepairLocalLicensesWithoutOffer(offers, localLicenses, result, user);
                            AddLicensesToDb(itemId, selectedUser, remoteLicensesToUpdate, localLicenses, result, user, offers);
                            RemoveLocalLicensesThatDeletedRemotely(localLicenses, remoteUserEntryLicenses, result, user);

                            _organizationController.Value.UpdateIdentityProtectionLowRiskySignInRequireMfaForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionLowRiskyUserRequirePwChangeForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionMedHighRiskySignInBlockForO365User(itemId, user.AccountId);
                            _organizationController.Value.UpdateIdentityProtectionMedHighRiskyUserBlockForO365User(itemId, user.AccountId);
                        }

                        // Runs once for the whole organization after the loop, even when
                        // accountIds limited which users were visited.
                        _dataProvider.RemovO365UserLicensesForOrphanedUsers(itemId);
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation reaches the caller instead of being recorded in the result; the finally
            // block still disposes the task.
            throw;
        }
        catch (Exception ex)
        {
            result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_LICENSES", ex);
            _taskManager.WriteError(ex);
        }
        finally
        {
            task?.Dispose();
        }

        return result;
    }

    /// <summary>
    /// Matching on both subscription id and end date means a renewal with a new end date gets its
    /// own opportunity. When the owner's ConnectWise company id is empty, the method writes a
    /// warning and returns without changing subscriptionForOrg.
    /// </summary>
    public async Task CreateOrUpdateOpportunityAsync(MosSubscriptionForOrg subscriptionForOrg)
    {
        await using EnterpriseServerContext dbContext = _dbContextFactory.Create();

        // The end date is cast so that it compares with the stored offset column.
        O365SubscriptionOpportunitiesEntity? o = dbContext.O365SubscriptionOpportunities
            .FirstOrDefault(o => o.SubscriptionId == subscriptionForOrg.Subscription.Id
                                 && o.RenewDateOffset == (DateTimeOffset) subscriptionForOrg.Subscription.EndDate);

        string? licenseString = null;

        if (o is null) // create new
        {
            PackageInfo package = _packageController.Value.GetPackage(subscriptionForOrg.Organization.PackageId);
            string? companyId = _userController.Value.GetUser(package.UserId).ConnectWiseCompanyId;

            if (string.IsNullOrEmpty(companyId))
            {
                _taskManager.WriteWarning($"ConnectWise CompanyID is not set for Organization '{subscriptionForOrg.Organization.Name}'");
                return;
            }

            // The offer is built from the subscription's OfferId only to form a
            // "TermDuration/BillingPlan" string for the notes and the log.
            O365Offer offer = new(subscriptionForOrg.Subscription.OfferId);

            licenseString = $"{offer.TermDuration}/{offer.BillingPlan}";

            {
                CreateOpportunityOptions opportunity = new()
                {
                    Name = $"Renewal of {subscriptionForOrg.Subscription.FriendlyName}",
                    Notes = $"{subscriptionForOrg.Subscription.FriendlyName} {licenseString}. " +
                        $"Renewal date: {subscriptionForOrg.Subscription.EndDate:d}",
                    DefaultSalesRepIdentity = _connectWisePolicy.GetSettings().OpportunityExpiringO365SubscriptionsSalesRepDefault,
                    StatusDefaultName = _connectWisePolicy.GetSettings().OpportunityExpiringO365SubscriptionsStatusDefault,
                    StageDefaultName = _connectWisePolicy.GetSettings().OpportunityExpiringO365SubscriptionsStageDefault,
                    ClosedDate = subscriptionForOrg.Subscription.EndDate
                };
                // The row is saved only after ConnectWise returns the new id, so the stored
                // OpportunityId refers to an opportunity that was created.
                int opportunityId = await _connectWiseController.CreateOpportunityAsync(opportunity, companyId);

                o = new()
                {
                    SubscriptionId = subscriptionForOrg.Subscription.Id,
                    RenewDateOffset = subscriptionForOrg.Subscription.EndDate,
                    OpportunityId = opportunityId,
                    OrgItemId = subscriptionForOrg.Organization.Id
                };
                dbContext.O365SubscriptionOpportunities.Add(o);
                await dbContext.SaveChangesAsync();

                _taskManager.Write($"Opportunity '{opportunityId}' created for Subscription " +
                    $"'{subscriptionForOrg.Subscription.FriendlyName}' {licenseString}");
            }
        }

        // Runs for both newly created and existing rows, so unless the method returned early,
        // subscriptionForOrg always gets the current report and id.
        OpportunitiesReport opportunitiesReport = await _connectWiseController.GetOpportunityAsync(o.OpportunityId);

        subscriptionForOrg.Opportunity = opportunitiesReport;
        subscriptionForOrg.OpportunityId = o.OpportunityId;
    }

    #endregion Methods
}
