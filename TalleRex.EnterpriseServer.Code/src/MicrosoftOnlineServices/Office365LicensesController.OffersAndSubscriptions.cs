/*
 * Supports new-commerce Microsoft 365 licensing and an offers report. It finds a user's licenses
 * that depend on another offer, suspends non-license add-on subscriptions, and adds one seat to a
 * subscription when a license is assigned. It also builds a new-commerce offer catalog by joining
 * Partner Center offers with the prices in effect today. GetNewCommerceOffers runs both catalog
 * builders into one shared list, so each offer can appear once keyed by product/SKU/term/plan and
 * once keyed by product/SKU.
 */
using Microsoft.Graph.Models.Security;
using TalleRex.Base.Access;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        #region NewCommerce 

        /// <summary>
        /// Returns those of the user's licenses whose offer lists the given license's offer as a
        /// prerequisite. For example, if the license is offer A and the user holds A, B (which
        /// requires A) and C, only the B license is returned.
        /// </summary>
        private List<O365UserLicense> GetChildLicensesFromPrerequisiteOffers(O365UserLicense license,
            List<O365UserLicense> allUserLicenses)
        {
            //find offers which have a prerequisite SKU user trying to unassign
            var offers =
                _microsoftOnlineServicesController.Value.GetO365Offers()
                .Where(offer => allUserLicenses.Exists(l => l.OfferId.EqualsCI(offer.OfferId)));
            //check prequisites for the removed sku
            var removedPrerequisiteParentOffers = offers.Where(offer =>
                {
                    // Loads the prerequisite offers onto the offer object before they are checked;
                    // the predicate passed accepts every prerequisite.
                    _dataProvider.AddPrerequisiteOffersToO365OfferNewCommerce(offer, _ => true);
                    return offer.PrerequisiteOffers.Exists(o1 => o1.OfferId.EqualsCI(license.OfferId));
                });
            // Materializing here makes the side-effecting Where run once per offer, rather than
            // again each time the lazy sequence is enumerated inside the Exists below.
            var childOffers = removedPrerequisiteParentOffers.ToArray();

            return allUserLicenses.Where(userLicense => Array.Exists(childOffers,
                o => o.OfferId.EqualsCI(userLicense.OfferId))).ToList();
        }

        /// <summary>
        /// For each add-on of the offer whose unit type is not "Licenses", every Partner Center
        /// subscription is sent the Suspend action, with its original quantity passed for both
        /// quantity arguments.
        /// </summary>
        private void SuspendChildFullQuotaSubscriptions(O365Offer offer, MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings, int itemId)
        {
            var addonExtraOffers =
                _dataProvider.GetO365OfferAddons(offer.OfferId)
                    .Where(o => o.UnitType != "Licenses");
            foreach (var addon in addonExtraOffers)
            {
                var mosSubscriptions = mos.GetMosSubscriptions(settings, addon);
                foreach (var subscription in mosSubscriptions)
                {
                    SetSubscriptionQuantity(mos, settings, itemId,
                        addon,
                        subscription, subscription.QuantityOrigin,
                        SubscriptionStateAction.Suspend, subscription.QuantityOrigin);
                }
            }
        }


        private O365Offer AddOrChangeO365Subscription(O365UserLicense license, MicrosoftOnlineServicesProxy mos,
            QuotaValueInfo quota, string partnerAccountId, OrganizationO365Settings settings)
        {
            var offerToChange = _microsoftOnlineServicesController.Value.GetO365Offer(license.OfferId, false);

            // With full-quota subscriptions, no seat count is changed per license.
            if (settings.FullQuotaSubscription) return offerToChange;

            _taskManager.Write($"Subscription Quantity Updating: {offerToChange} + 1");

            // Adds exactly one seat under a lock; a non-empty error aborts the assignment with an
            // exception.
            var (error, result) = IncreaseSubscriptionQuantityWithLock(mos, quota, 1, partnerAccountId, settings, offerToChange, license.ItemId);

            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception($"Subscription quantity increase failed: {error}");
            }

            // Used only in the log message: with 4 seats already used, it logs 5.
            var totalQuantity = quota.QuotaUsedValue + 1;

            if (result.IsSuccess)
                _taskManager.Write($"Subscription Quantity Updated to {totalQuantity}: {offerToChange}");
            return offerToChange;
        }

        public NewCommerceOffer[] GetNewCommerceOffers()
        {
            var allNewCommerceOffers = new List<NewCommerceOffer>();
            var userId = _securityContext.User.EffectiveUserId;

            var microsoftOnlineServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();

            var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(microsoftOnlineServiceId, 0);

            // The effective user's Azure policy supplies the region that selects the price list.
            var policy = AzurePolicyParameters.Inst(userId, _userController.Value);
            var region = policy.AzureRegion;

            // Catalog data is requested for the previous calendar month, so a run in January asks
            // for December of the prior year.
            var lastMonth = DateTime.Today.AddMonths(-1);

            NewCommerceOffer[] partnerCenterOffers = mos.GetNewCommerceOffers(lastMonth.Year, lastMonth.Month);
            NewCommercePrice[] partnerCenterPrices = mos.GetNewCommercePriceList(region);

            // Partner offers are appended first, then external offers, into the same list.
            ProcessPartnerOffers(partnerCenterPrices, partnerCenterOffers, allNewCommerceOffers);

            ProcessExternalOffers(partnerCenterPrices, partnerCenterOffers, allNewCommerceOffers);

            return allNewCommerceOffers.ToArray();
        }

        /// <summary>
        /// Groups prices by product, SKU and trial flag and keys each group as "product/sku". Its
        /// price is the row in effect today (start ≤ today ≤ end) with the latest end date, or
        /// none.
        /// </summary>
        private static void ProcessExternalOffers(NewCommercePrice[] newCommercePrices,
            NewCommerceOffer[] newCommerceOffers, List<NewCommerceOffer> result)
        {
            var pricesGrouped = newCommercePrices
                .GroupBy(p => new
                { p.ProductId, p.SkuId, p.IsTrial })
                .Select(g => new
                {
                    OfferId = $"{g.Key.ProductId}/{g.Key.SkuId}",
                    OfferIdOrigin = $"{g.Key.ProductId}/{g.Key.SkuId}",
                    g.Key.IsTrial,
                    Price = g.Where(p =>
                        p.EffectiveEndDate >= DateTime.Today && p.EffectiveStartDate <= DateTime.Today)
                        .MaxBy(p => p.EffectiveEndDate)
                })
                .ToArray();

            // Inner join: offers with no price rows are dropped. An offer with both trial and
            // non-trial prices yields two entries with the same OfferId but different IsTrial.
            var offers = newCommerceOffers
                .Join(pricesGrouped, newCommerceOffer => $"{newCommerceOffer.ProductId}/{newCommerceOffer.SkuId}",
                    priceGrouped => priceGrouped.OfferIdOrigin,
                    (newCommerceOffer, priceGrouped) => new
                    {
                        newCommerceOffer,
                        priceGrouped
                    })
                .ToArray()
                .Select(o => new NewCommerceOffer(o.newCommerceOffer)
                {
                    OfferId = o.priceGrouped.OfferId,
                    IsTrial = o.priceGrouped.IsTrial,
                    Prices = o.priceGrouped.Price == null ? Array.Empty<NewCommercePrice>() : new[] { o.priceGrouped.Price },

                })
                .ToArray();

            foreach (var offer in offers)
            {
                // Prerequisites are comma-separated "product/sku" pairs. Each is replaced by the
                // OfferIds of the price groups with that origin; pairs with no priced group are
                // dropped.
                var preRequisites = offer.ProductSkuPreRequisites.Split(',');
                var updatedPreRequisites = pricesGrouped.Join(preRequisites
                    , priceGrouped => priceGrouped.OfferIdOrigin
                    , preRequisite => preRequisite
                    , (priceGrouped, _) => priceGrouped.OfferId).ToArray();

                // With no matches the field becomes an empty string.
                offer.ProductSkuPreRequisites = updatedPreRequisites.Any() ? String.Join(",", updatedPreRequisites) : "";
            }

            result.AddRange(offers);
        }

        /// <summary>
        /// Same pipeline as ProcessExternalOffers, but groups also by term duration and billing
        /// plan. One product/SKU therefore yields an offer per term, plan and trial combination,
        /// each with an id such as "product/sku/term/plan".
        /// </summary>
        private static void ProcessPartnerOffers(NewCommercePrice[] newCommercePrices,
            NewCommerceOffer[] newCommerceOffers, List<NewCommerceOffer> result)
        {
            var pricesGrouped = newCommercePrices
                .GroupBy(p => new
                {
                    p.ProductId, p.SkuId,
                    p.TermDuration,
                    p.BillingPlan,
                    p.IsTrial
                })
                .Select(g => new
                {
                    OfferId = $"{g.Key.ProductId}/{g.Key.SkuId}/{g.Key.TermDuration}/{g.Key.BillingPlan}",
                    OfferIdOrigin = $"{g.Key.ProductId}/{g.Key.SkuId}",
                    g.Key.IsTrial,
                    Price = g.Where(p =>
                            p.EffectiveEndDate >= DateTime.Today && p.EffectiveStartDate <= DateTime.Today)
                        .MaxBy(p => p.EffectiveEndDate)
                })
                .ToArray();

            // Each partner offer is cloned once per matching term/plan/trial group.
            var offers = newCommerceOffers
                .Join(pricesGrouped, newCommerceOffer => $"{newCommerceOffer.ProductId}/{newCommerceOffer.SkuId}",
                    priceGrouped => priceGrouped.OfferIdOrigin,
                    (newCommerceOffer, priceGrouped) => new
                    {
                        newCommerceOffer,
                        priceGrouped
                    })
                .AsEnumerable()
                .ToArray()
                .Select(o => new NewCommerceOffer(o.newCommerceOffer)
                {
                    OfferId = o.priceGrouped.OfferId,
                    IsTrial = o.priceGrouped.IsTrial,
                    Prices = o.priceGrouped.Price == null ? Array.Empty<NewCommercePrice>() : new[] { o.priceGrouped.Price },
                })
                .ToArray();

            foreach (var offer in offers)
            {
                var preRequisites = offer.ProductSkuPreRequisites.Split(',');
                // A single prerequisite pair expands to every term/plan variant priced for it, so
                // the rewritten list can be longer than the original.
                var updatedPreRequisites = pricesGrouped.Join(preRequisites
                    , priceGrouped => priceGrouped.OfferIdOrigin
                    , preRequisite => preRequisite
                    , (priceGrouped, _) => priceGrouped.OfferId).ToArray();
                offer.ProductSkuPreRequisites = updatedPreRequisites.Any() ? String.Join(",", updatedPreRequisites) : "";
            }

            result.AddRange(offers);
        }
        #endregion NewCommerce

        #region O365 Excel report
        /// <summary>
        /// Builds a one-sheet workbook named "Office365Offers" from all O365 offers after the
        /// filter is applied, and returns its bytes.
        /// </summary>
        public byte[] GetO365OffersExcelData(O365OffersFilter filter)
        {
            var offers = _microsoftOnlineServicesController.Value.GetO365Offers();

            // The filter narrows the full offer list before any columns are generated.
            offers = AddFilterToO365Offers(filter, offers);

            var reportGenerator = new ExcelReportGenerator(new List<ExcelSheetReportData>
            {
                new()
                {
                    Name = "Office365Offers",
                    Columns = GenerateExcelOffersSheet(offers)
                }
            });

            // Copies the generated workbook output into a byte array for the caller.
            return reportGenerator.Generate().ToArray();
        }


        #endregion O365 Excel report
    }
}
