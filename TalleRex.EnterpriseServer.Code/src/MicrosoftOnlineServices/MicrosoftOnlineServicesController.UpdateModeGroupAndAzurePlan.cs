/*
 * Keeps a device profile's update-mode groups in step with its mode, reads Entra ID user risk,
 * suspends Azure Plans and records the result, and cancels or re-enables auto-renew on software
 * subscriptions. For each update-mode group, the group is ensured or resolved, unnested from the
 * devices group for Autopatch, then given its device list. Failures there are logged, and whatever
 * group id was reached is still returned. Azure Plan suspension calls the proxy first and writes
 * MosSubscriptionState only after the call succeeds. Both subscription methods look the
 * subscription up by id, throw a BusinessErrorException when it is absent, and only then delegate
 * to _subscriptionQuantityService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

using WinAgentSettingsKey = TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsKey;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    /// <summary>
    /// Returns the id of the group for groupMode, or null when none exists or resolution failed;
    /// mode is the profile's current mode and decides whether this group may be created and whether
    /// it keeps devices.
    /// </summary>
    private async Task<string> SyncUpdateModeGroupAsync(
        CloudUpdateModeEnum mode, 
        CloudUpdateModeEnum groupMode,
        WinAgentSettingsKey groupIdKey, 
        string groupName, 
        Organization organization,
        WinAgentSettings settings,
        MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings o365Settings,
        string devicesGroupId,
        string[] modeDevices)
    {
        string groupId = null;
        try
        {
            // Only the group matching the active mode is created on demand; groups of other modes
            // are only looked up from their stored id, so switching mode never creates an unused
            // group.
            if (mode == groupMode)
            {
                groupId = await EnsureUpdateModeGroupExists(organization, settings, groupIdKey, groupName, mos, o365Settings);
            }
            else
            {
                // With no stored id for an inactive mode there is nothing to clear, so the method
                // returns null without calling the proxy.
                groupId = string.IsNullOrEmpty(settings[groupIdKey].StringValue)
                    ? null
                    : (await ResolveUpdateModeGroupAsync(mos, o365Settings, settings, groupIdKey, groupName))?.ObjectId;
            }

            if (groupId is null)
            {
                return null;
            }

            // Runs only for the Autopatch group and only when a devices group id is known.
            if (groupMode == CloudUpdateModeEnum.Autopatch && !string.IsNullOrEmpty(devicesGroupId))
            {
                await EnsureAutopatchGroupUnnesting(mos, o365Settings, groupId, devicesGroupId);
            }

            // A group whose mode is not the active one gets an empty list, so its devices are
            // removed. For example, with mode Autopatch, the group of any other groupMode is
            // emptied.
            await SetGroupDevicesLoggedAsync(
                organization, 
                mos, 
                o365Settings, 
                groupId, 
                groupName,
                mode == groupMode ? modeDevices : []);
        }
        catch (Exception ex)
        {
            // The error is logged but not rethrown, so syncing one group cannot stop the caller
            // from syncing the others.
            _taskManager.WriteError(
                ex, 
                $"Error syncing the {groupMode} group '{groupName}' of device profile '{settings.Name}' (id: {settings.Id})");
        }

        // Can be non-null even after a failure, if the id was resolved before a later step threw.
        return groupId;
    }

    /// <summary>
    /// Returns either the resolved group with a null id, or a null group with the id of a newly
    /// created group; the new id is persisted into newSettings before returning.
    /// </summary>
    private async Task<(Microsoft365Group, string)> ResolveOrCreateDevicesGroupAsync(
        MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings o365Settings,
        WinAgentSettings newSettings,
        string groupName)
    {
        Microsoft365Group group = await ResolveDevicesGroupAsync(mos, o365Settings, newSettings, groupName);

        if (group is not null)
        {
            return (group, null);
        }

        var groupId = await CreateDeviceGroupAsync(groupName, mos, o365Settings);
        PersistDevicesGroupId(newSettings, groupId, groupName, "the device profile switch");

        return (null, groupId);        
    }

    public async Task<List<RiskyUserModel>> GetUsersRisksAsync(int itemId)
    {
        List<RiskyUserModel> result = [];
        // result stays an empty list when the proxy or settings are missing or the tenant id is
        // unset.
        await ExecutionContext.RunAs(() =>
        {
            MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(
                out OrganizationO365Settings settings, 
                itemId);
            
            if (mos is not null && settings is not null && settings.TenantId.HasValue)
            {
                ExchangeAccount[] users = GetUsersWithEntraIdLicense(itemId, false, true).ToArray();
                RiskyUsersModel risks = mos.GetRiskyUsers(settings, users.Select(u => u.AzureObjectId).ToArray());
                if (risks.HasErrors)
                {
                    _taskManager.WriteWarning($"Error on execute api call: '{risks.ApiUrl}' for Organization Id:'{itemId}'. Status Code: '{(int)risks.ErrorStatusCode}'. Error Content: '{risks.ErrorResponseContent}'.");
                    // Leaves result empty after logging the failed call's URL, status code and
                    // body.
                    return;
                }
                // Can set result to null when the response carries no RiskyUsers.
                result = risks.RiskyUsers?.ToList();
            }
        });

        return result;
    }

    /// <summary>
    /// Returns false only when the plan was disabled in this run and Microsoft reports it still in
    /// use; that exception is kept in LastRefusal. True means the plan was either suspended or its
    /// failure was added to failures.
    /// </summary>
    private bool SuspendOrganizationAzurePlan(OrganizationAzurePlan plan, List<Exception> failures)
    {
        try
        {
            plan.Mos.SuspendSubscription(plan.TenantId, plan.AzurePlanId);
        }
        catch (Exception ex) when (plan.DisabledNow && AzurePlanSuspensionRules.IsAzurePlanStillInUse(ex))
        {
            plan.LastRefusal = ex;
            return false;
        }
        catch (Exception ex) when (!IsTaskStopping(ex))
        {
            // A still-in-use error outside the disabled-now case is wrapped with an explanation
            // that keeps the original as the inner exception; any other error is added unchanged.
            AddFailure(
                failures,
                AzurePlanSuspensionRules.IsAzurePlanStillInUse(ex)
                    ? new InvalidOperationException(
                        $"Azure Plan '{plan.AzurePlanId}' of organization {plan.ItemId} was not suspended: " +
                        "Microsoft still counts something under it as active, and this Suspend disabled no Azure subscription of it to wait for. " +
                        "An Azure reservation or savings plan is active under it (Suspend does not cancel those), or its subscriptions were disabled only moments ago; check the plan in Partner Center.",
                        ex)
                    : ex,
                $"Suspending Azure Plan '{plan.AzurePlanId}' of organization {plan.ItemId}",
                null);
            return true;
        }

        // The suspension has already happened, so a failure to record it is reported with a
        // message telling the operator to resume it by hand.
        RecordOrFail(
            plan.ItemId,
            failures,
            "Azure Plan '" + plan.AzurePlanId + "' is suspended in Partner Center, but this could not be recorded, so Activate will not resume it: resume it in Partner Center",
            () => UpdateAzureSettings(plan.ItemId, azure =>
            {
                // Keeps an already stored plan id and fills it only when empty.
                if (string.IsNullOrEmpty(azure.AzurePlanId))
                {
                    azure.AzurePlanId = plan.AzurePlanId;
                }
                azure.MosSubscriptionState = MosSubscriptionState.Suspended;
                azure.SuspendDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
            }));
        _taskManager.Write($"Azure Plan '{plan.AzurePlanId}' of organization {plan.ItemId} suspended");
        return true;
    }

    private void RecordAzurePlanResumed(int itemId)
    {
        // Marks the plan active, stamps the resume time and clears the suspend time.
        UpdateAzureSettings(itemId, azure =>
        {
            azure.MosSubscriptionState = MosSubscriptionState.Active;
            azure.CreateResumeDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
            azure.SuspendDateTime = null;
        });
    }

    private void CancelSoftwareSubscriptionCore(
        MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings settings,
        O365Offer offer,
        int itemId,
        Guid subscriptionId,
        string offerId)
    {
        MosSubscription subscription = mos.GetMosSubscriptions(settings, offer).FirstOrDefault(s => s.Id == subscriptionId);
        if (subscription is null)
        {
            throw new BusinessErrorException(new[]
            {
                new BusinessError
                {
                    Code = "CancelSoftwareSubscription",
                    Message = $"Subscription '{subscriptionId}' was not found for offer '{offerId}'."
                }
            });
        }

        // Cancellation is allowed only when a deadline exists and has not passed in local time. A
        // deadline of yesterday gives false, so the call below receives false.
        bool cancellationAllowed = subscription.CancellationAllowedUntilDate.HasValue
            && subscription.CancellationAllowedUntilDate.Value.ToLocalTime() >= DateTime.Now;
        _taskManager.Write($"CancelSoftwareSubscription for '{itemId}', subscription '{subscriptionId}'");
        // The id is passed in "D" form, 32 hex digits separated by hyphens.
        _subscriptionQuantityService.CancelOrDisableAutoRenew(mos, settings, itemId, offer.OfferId, subscriptionId.ToString("D"), cancellationAllowed);
        _taskManager.Write($"CancelSoftwareSubscription for '{itemId}' finished");
    }

    private void EnableAutoRenewSoftwareSubscriptionCore(
        MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings settings,
        O365Offer offer,
        int itemId,
        Guid subscriptionId,
        string offerId)
    {
        // Same lookup and error as in cancellation, so a missing subscription is reported before
        // anything is changed.
        if (mos.GetMosSubscriptions(settings, offer).FirstOrDefault(s => s.Id == subscriptionId) is null)
        {
            throw new BusinessErrorException(new[]
            {
                new BusinessError
                {
                    Code = "EnableAutoRenewSoftwareSubscription",
                    Message = $"Subscription '{subscriptionId}' was not found for offer '{offerId}'."
                }
            });
        }

        _taskManager.Write($"EnableAutoRenewSoftwareSubscription for '{itemId}', subscription '{subscriptionId}'");
        _subscriptionQuantityService.EnableAutoRenew(mos, settings, itemId, offer.OfferId, subscriptionId.ToString("D"));
        _taskManager.Write($"EnableAutoRenewSoftwareSubscription for '{itemId}' finished");
    }
}
