/*
 * Suspends an organization's Azure plan and records the result. It reads the plan id and tenant
 * from the organization's O365 settings and finds that plan among the subscriptions read from
 * Partner Center. It goes on only if the plan is active. It then polls HasActiveAzureSubscriptions
 * up to SuspendAfterCancelAttempts times, pausing between checks. The plan is suspended through
 * the Microsoft Online Services provider. The plan id, Disabled state and suspend time are written
 * back to the O365 settings. Messages go to both the task log and the caller's info list, and two
 * private structs hold invoice data.
 */
using System.Globalization;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using MosSubscriptionState = TalleRex.Providers.Base.MicrosoftOnlineServices.MosSubscriptionState;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class AzureSubscriptionsController : IAzureSubscriptionsController
{
    /// <summary>Suspends the Azure plan of the organization and adds the outcome to <paramref name="info"/>.</summary>
    /// <exception cref="InvalidOperationException">The Azure subscriptions of the organization could not be read from Partner Center, so the suspend was not attempted.</exception>
    /// <exception cref="InvalidOperationException">Azure subscriptions of the plan were still active after all checks - the plan was not suspended, retry once they are inactive.</exception>
    /// <exception cref="InvalidOperationException">The plan could not be suspended by Partner Center - e.g. reservations or savings plans still exist.</exception>
    private async Task SuspendAzurePlanAsync(int itemId, List<string> info)
    {
        var org = GetOrganizationById(itemId);

        // get the Azure plan of this organization
        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        var orgAzureSettings = o365Settings?.OrganizationAzureSettings;

        // A missing tenant id counts the same as a missing plan id, so the later TenantId.Value
        // cannot fail.
        if (string.IsNullOrEmpty(orgAzureSettings?.AzurePlanId) || o365Settings?.TenantId == null)
        {
            var message = $"Organization '{org.Name}' has no Azure plan, nothing to suspend";
            _taskManager.Write(message);
            info.Add(message);

            return;
        }

        var azurePlanId = orgAzureSettings.AzurePlanId;
        // A null result means the subscriptions could not be read at all, which is an error; an
        // empty list instead falls through to the "not active" message.
        var subscriptions = GetExistingAzureSubscriptions(itemId)
            ?? throw new InvalidOperationException($"The Azure plan of organization '{org.Name}' could not be read from Partner Center.");

        // Ids are formatted as hyphenated GUIDs ("D") with the invariant culture so they match the
        // stored plan id string through EqualsCI.
        var subscription = subscriptions.FirstOrDefault(s => s.Id.ToString("D", CultureInfo.InvariantCulture).EqualsCI(azurePlanId));

        // An inactive or unknown plan is reported and skipped rather than treated as an error, so
        // repeated runs do not fail.
        if (subscription == null || subscription.State != MosSubscriptionState.Active)
        {
            var message = $"Organization '{org.Name}': Azure Plan '{azurePlanId}' is not active, nothing to suspend";
            _taskManager.Write(message);
            info.Add(message);

            return;
        }

        // wait until the Azure subscriptions of the plan are no longer active
        var cancelled = true;

        // cancelled starts as true and keeps its previous value when a check throws. A failed
        // check therefore counts as "still active", and all checks failing ends in the exception
        // below.
        for (var attempt = 1; attempt <= SuspendAfterCancelAttempts; attempt++)
        {
            try
            {
                cancelled = HasActiveAzureSubscriptions(itemId);
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, $"Could not check the Azure subscriptions of organization {itemId}");
            }

            if (!cancelled)
                break;

            _taskManager.Write($"Azure subscriptions of '{org.Name}' are still active " +
                $"(check {attempt} of {SuspendAfterCancelAttempts}), waiting");

            // There is no pause after the last check, so with three attempts the method waits only
            // twice before giving up.
            if (attempt < SuspendAfterCancelAttempts)
                await Task.Delay(SuspendAfterCancelPause);
        }

        if (cancelled)
        {
            // The live entitlements are listed in the exception so the operator can see which
            // subscriptions blocked the suspend.
            var entitlements = string.Join("; ", GetLiveAzureEntitlements(itemId)
                .Select(e => $"'{e.FriendlyName}' ({e.EntitlementId}, {e.StatusStr})"));

            throw new InvalidOperationException($"The Azure plan '{azurePlanId}' of organization '{org.Name}' was not suspended: " +
                $"these Azure subscriptions were still active after {SuspendAfterCancelAttempts} " +
                $"minutes: {entitlements}. Suspend the plan in Partner Center once they are inactive.");
        }

        var subProvider = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), itemId);

        try
        {
            subProvider.SuspendSubscription(o365Settings.TenantId.Value, azurePlanId);
        }
        catch (Exception exception)
        {
            // The provider's exception is kept as the inner exception, and its message is folded
            // into the text shown to the operator.
            throw new InvalidOperationException($"Microsoft refused to suspend the Azure plan '{azurePlanId}' of organization " +
                $"'{org.Name}': {exception.Message} Suspend the plan in Partner Center (it cannot be " +
                "suspended while Azure reservations or savings plans exist).", exception);
        }

        // remember the suspended plan and its disabled state
        o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

        if (o365Settings.OrganizationAzureSettings == null)
            o365Settings.OrganizationAzureSettings = new OrganizationAzureSettings();

        o365Settings.OrganizationAzureSettings.AzurePlanId = azurePlanId;
        o365Settings.OrganizationAzureSettings.MosSubscriptionState = MosSubscriptionState.Disabled;
        // The clock's instant goes through a DateTimeOffset and is stored as the server's local
        // time.
        o365Settings.OrganizationAzureSettings.SuspendDateTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;

        _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);

        var message1 = $"Organization '{org.Name}': Azure Plan '{azurePlanId}' suspended";
        _taskManager.Write(message1);
        info.Add(message1);
        // Entitlement details follow the "suspended" message in info.
        info.AddRange(DescribeCancelledEntitlements(itemId, org.Name, azurePlanId));
    }

    private struct CreateInvoiceResult
    {
        public Organization Organization;
        public decimal InvoiceId;
    }

    private struct InitialDataForInvoicesCalc
    {
        public int OrganizationItemId;
        public string Currency;
        public int MarginPercent;
        public int RateCardId;
        public DateTime? CanceledAt;
    }
}
