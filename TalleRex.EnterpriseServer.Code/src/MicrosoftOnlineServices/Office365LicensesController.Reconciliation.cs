using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class Office365LicensesController : IOffice365LicensesController
{
    private void ReplaceAssignedValuesIfNeedFromDb(int itemId, O365LicenseStatistics result)
    {
        using var db = _dbContextFactory.Create();
        // The items are changed in place, so the caller's statistics object carries the new counts
        // and nothing is returned.
        var licenses = result.Items.Select(i => i.Name).Distinct();

        foreach (var name in licenses)
        {
            // When several subscriptions share a display name, the assigned count taken from the
            // shared license would be repeated on each of them, so each one is recounted from the
            // database by its own OfferId.
            if (result.Items.Count(s => s.Name == name) <= 1)
            {
                continue; // it's one license - no any issues with it
            }

            var items = result.Items.Where(s => s.Name == name);

            foreach (var item in items)
            {
                item.Assigned = db.O365UserLicenses.Count(l => l.ItemID == itemId && l.OfferId == item.OfferId);
            }
        }
    }

    private O365UserLicense AddExternalOfferIdToLicenseBySkuId(MsolAccountLicense license)
    {
        O365UserLicense userLicense = new O365UserLicense();

        // Matches by the end of the offer URL against the SKU id, ignoring case; the first catalog
        // offer that matches is used, and no match gives null.
        var offer = _microsoftOnlineServicesController.Value
            .GetO365Offers()
            .FirstOrDefault(o => o.OfferUrl.EndsWith(license.SkuIdString, StringComparison.InvariantCultureIgnoreCase));

        if (offer != null)
        {
            // Keeps only the first two '/'-separated segments of the offer id; for example "a/b/c"
            // becomes "a/b", and an id with no '/' is kept whole.
            userLicense.OfferId = string.Join("/", offer.OfferId.Split('/').Take(2));
            userLicense.Name = offer.DisplayName;
            return userLicense;
        }

        return null;
    }

    private List<O365LicenseStatisticsItem> ConvertToStatisticsItems(MosSubscriptionExtra[] partnerSubscriptions, MsolAccountLicense license, Guid partnerAccountId, List<QuotaValueInfo> offerQuotas,
        O365Offer[] offers)
    {
        var result = new List<O365LicenseStatisticsItem>();
        var partnersTotal = partnerSubscriptions.Sum(s => s.QuantityOrigin);
        foreach (var subscription in partnerSubscriptions)
        {
            // First throws when the license has subscriptions but none matches this Id, so a
            // license that covers only some of the partner subscriptions ends the whole conversion
            // with an exception.
            MosSubscriptionExtra trialSubscription = license?.Subscriptions?.First(s => s.Id == subscription.Id);
            var statItem = new O365LicenseStatisticsItem();
            var offerId = subscription.OfferId;
            var quotaValueInfo = offerQuotas.Find(q => q.QuotaName.EqualsCI("Mos.O." + offerId)) ?? new QuotaValueInfo();
            var isSuspendedByMicrosoft = subscription.State == MosSubscriptionState.Suspended;
            var isExpired = _clock.GetCurrentInstant().ToDateTimeUtc() > subscription.EndDate;
            var offer = Array.Find(offers, o => o.OfferId.EqualsCI(offerId));
            var si = statItem;
            // Offers sold in "Licenses" units show their catalog display name, or the raw offer id
            // when that name is null; all other subscriptions show their name chain.
            si.Name = offer?.UnitType == "Licenses" ? offer.DisplayName ?? offerId : subscription.NameChain;
            statItem.NameChain = subscription.NameChain;
            statItem.OfferIdsChain = subscription.OfferId.ToUpperInvariant();
            statItem.OfferId = subscription.OfferId;
            // An offer that is missing, or that has no unit type, is reported as "Licenses".
            statItem.UnitType = string.IsNullOrEmpty(offer?.UnitType) ? "Licenses" : offer.UnitType;
            statItem.Id = subscription.Id.ToString();
            statItem.Total = subscription.QuantityOrigin;
            // pending reductions
            statItem.ScheduledForReductionValue = subscription.Quantity - subscription.QuantityOrigin;
            // A suspended or expired subscription adds nothing to the valid count but still shows
            // its full quantity in Total.
            statItem.Valid = isSuspendedByMicrosoft || isExpired ? 0 : subscription.QuantityOrigin;
            statItem.TotalPartner = subscription.Payer == partnerAccountId ? subscription.QuantityOrigin : 0;
            statItem.Suspended = isSuspendedByMicrosoft ? subscription.QuantityOrigin : 0;
            // Expired is a string; the count uses the current culture, while ExpiredDate below
            // uses a fixed invariant format.
            statItem.Expired = isExpired ? subscription.QuantityOrigin.ToString(CultureInfo.CurrentCulture) : "0";
            statItem.ExpiredDate = subscription.EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            statItem.RenewalDate = subscription.EndDate;
            statItem.Status = subscription.State == MosSubscriptionState.Enabled ? "Active" : subscription.State.ToString();
            statItem.SuspensionReason = subscription.SuspensionReason;
            // Microsoft's ConsumedUnits counts the whole license, so it is used only when its
            // ActiveUnits equal the sum of these partner subscriptions; otherwise the count falls
            // back to the stored quota usage.
            statItem.Assigned = license == null || license.ActiveUnits != partnersTotal ? quotaValueInfo.QuotaUsedValue : license.ConsumedUnits;
            statItem.Quota = quotaValueInfo;
            statItem.IsTrial = trialSubscription != null && trialSubscription.IsTrial;
            statItem.Info = license == null ? string.Empty : GetLicenseVerboseInfo(license);
            statItem.IsNewCommerce = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer.OfferIdIsNewCommerce(subscription.OfferId);
            statItem.TermDuration = subscription.TermDuration;
            statItem.StartDate = subscription.StartDate;
            statItem.CancellationAllowedUntilDate = subscription.CancellationAllowedUntilDate;
            statItem.AutoRenewEnabled = subscription.AutoRenewEnabled;
            // RefundableQuantities is on no model, proxy or TalleRex.EnterpriseServer.DataBase column, so it is not carried.
            result.Add(statItem);
        }

        return result;
    }

    private string GetLicenseVerboseInfo(MsolAccountLicense license)
    {
        var info = $"ActiveUnits: {license.ActiveUnits}\r\n" +
                   $"WarningUnits: {license.WarningUnits}\r\n" +
                   $"SuspendedUnits: {license.SuspendedUnits}\r\n" +
                   $"LockedOutUnits: {license.LockedOutUnits}\r\n" +
                   $"ConsumedUnits: {license.ConsumedUnits}";
        return info;
    }

    /// <summary>
    /// Recreates subscriptions for offers that still have internally assigned licenses in this
    /// organization but that Microsoft no longer lists for the partner. Errors are written to the
    /// task log and are not rethrown.
    /// </summary>
    public void RestoreMissingSubscriptionsOnUnsuspend(int itemId)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "RESTORE_MISSING_SUBSCRIPTIONS"))
        {
            try
            {
                Organization org = _organizationController.Value.GetOrganization(itemId);
                if (org == null)
                {
                    return;
                }

                // Get Microsoft online service proxy
                MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
                string partnerId = _microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId);

                // Get internal licenses (those without external OfferId)
                var internalLicenses = _microsoftOnlineServicesController.Value
                    .GetOrganizationO365Licenses(itemId)
                    .Where(l => !l.IsExternal && !string.IsNullOrEmpty(l.OfferId) && !l.OfferId.EqualsCI(Guid.Empty.ToString()))
                    .GroupBy(l => l.OfferId)
                    .ToDictionary(g => g.Key, g => g.Count());

                if (internalLicenses.Count == 0)
                {
                    _taskManager.Write("No internal licenses found, skipping restoration");
                    return;
                }

                // Fetch Microsoft subscriptions
                MosSubscription[] msSubscriptions = proxy.GetMosSubscriptions(settings, null);
                List<MosSubscription> partnerSubs = GetPartnerSubscriptions(msSubscriptions, partnerId, false);

                // The number of assigned users becomes the quantity to buy, so the restored seats
                // cover everyone who holds the license.
                foreach (var (offerId, quantity) in internalLicenses)
                {
                    // Check if Microsoft still has this subscription
                    bool exists = partnerSubs.Exists(s => s.OfferId.EqualsCI(offerId));
                    if (exists)
                    {
                        continue;
                    }

                    // Get offer details and quota
                    var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);
                    if (offer == null)
                    {
                        _taskManager.WriteWarning("Offer not found for offerId=" + offerId + ", skipping");
                        continue;
                    }

                    var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, offerId);
                    _taskManager.Write($"Restoring missing subscription for " +
                        $"'{offer.DisplayName}' ({offerId}), " +
                        $"quantity: {quantity}");

                    // Create the subscription
                    string errorMessage = IncreaseSubscriptionQuantityWithLock(proxy, quota, quantity, partnerId, settings, offer, itemId).Item1;
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        _taskManager.WriteError($"Failed to restore subscription for " +
                            $"'{offer.DisplayName}' ({offerId}): " +
                            errorMessage);
                    }
                    else
                    {
                        _taskManager.Write($"Successfully restored subscription for " +
                            $"'{offer.DisplayName}' ({offerId})");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    [GeneratedRegex(@"([0-9A-Fa-f]{8}[-]?[0-9A-Fa-f]{4}[-]?[0-9A-Fa-f]{4}[-]?[0-9A-Fa-f]{4}[-]?[0-9A-Fa-f]{12})")]
    private static partial Regex GuidRegex();

    private List<O365UserLicense> GetStoredOrganizationLicenses(int itemId) =>
        ObjectUtils.CreateListFromDataReader<O365UserLicense>(_dataProvider.GetO365OrganizationLicenses(itemId));

    private Dictionary<string, O365Offer> GetOffersById(IEnumerable<string> offerIds)
    {
        // The keys ignore case, so ids that differ only in case share one catalog lookup.
        var offers = new Dictionary<string, O365Offer>(StringComparer.OrdinalIgnoreCase);
        foreach (var offerId in offerIds.Where(id => !string.IsNullOrEmpty(id)).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId);
            if (offer != null)
            {
                // Offers missing from the catalog get no entry, so callers must allow for lookups
                // that find nothing.
                offers[offerId] = offer;
            }
        }

        return offers;
    }

    /// <summary>
    /// Returns null with a reason in message when Microsoft's data cannot be read, and an empty
    /// array when the call succeeds but gives no licenses, so callers can tell "unavailable" apart
    /// from "none assigned".
    /// </summary>
    private MsolAccountLicense[] TryGetMicrosoftLicenses(int itemId, out string message)
    {
        message = null;
        try
        {
            MicrosoftOnlineServicesProxy proxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId);
            // A null tenant id, or no settings at all, means there is no Microsoft 365 tenant to
            // ask.
            if (settings?.TenantId == null)
            {
                message = "The organization has no Microsoft 365 tenant.";
                return null;
            }

            if (settings.CustomerDeniesGdap)
            {
                message = "The customer denies GDAP, so Microsoft's license counts cannot be read.";
                return null;
            }

            return proxy.GetAllAssignedLicenses(settings)?.ToArray() ?? Array.Empty<MsolAccountLicense>();
        }
        catch (Exception ex)
        {
            message = "Microsoft's license counts could not be read: " + ex.Message;
            return null;
        }
    }

    public OrganizationLicenseReconciliation GetOrganizationLicenseReconciliation(int itemId)
    {
        // The organization is checked first, so an unknown item id throws instead of returning an
        // empty reconciliation.
        if (_organizationController.Value.GetOrganization(itemId) == null)
        {
            throw new ArgumentException(OrganizationNotFound, nameof(itemId));
        }

        var stored = GetStoredOrganizationLicenses(itemId);
        var macs = TryGetMicrosoftLicenses(itemId, out var message);

        // The friendly names come from the offer catalog
        var offers = GetOffersById(stored.Where(l => !HasNoOffer(l)).Select(l => l.OfferId));

        return new OrganizationLicenseReconciliation
        {
            ItemId = itemId,
            MicrosoftDataAvailable = macs != null,
            Message = message,
            Rows = LicenseReconciliationBuilder.Build(stored, macs, offers)
        };
    }
}
