/*
 * Reads and changes a customer tenant's Partner Center subscriptions, orders, offers and user
 * licenses, and maps the SDK models to the program's own O365 and Mos types. GetMosSubscriptions
 * is the main read path. It loads the customer's subscriptions, filters them by status and
 * optionally by an offer or an offer chain, then adds each one's parent chain, payer and offer
 * URI. CreateOrder and UpdateSubscription call it to find existing subscriptions before they patch
 * or create anything. The partner's billing country is fetched lazily and reused for
 * country-scoped offer lookups, and the license methods resolve a user id from the principal name
 * when no id is given.
 */
using Microsoft.Store.PartnerCenter.Models;
using Microsoft.Store.PartnerCenter.Models.Users;
using TalleRex.Base.Extensions;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Store.PartnerCenter.Models.Orders;
using Microsoft.Store.PartnerCenter.Models.Subscriptions;
using Microsoft.Store.PartnerCenter.Models.Offers;
using Microsoft.Store.PartnerCenter.Models.Licenses;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.Providers.o365.Api
{
    public class PartnerCenterApiClientSubscriptions : PartnerCenterApiClientBase
    {
        /// <summary>
        /// Every credential and token setting goes straight to the base class; the only state this
        /// class adds is the cached country.
        /// </summary>
        public PartnerCenterApiClientSubscriptions(string applicationId, string partnerUserName, string partnerPassword,
            string cspApplicationId, string cspApplicationSecret, string partnerId, string refreshToken, bool useRefreshToken)
            : base(applicationId, partnerUserName, partnerPassword, cspApplicationId, cspApplicationSecret, partnerId, refreshToken, useRefreshToken)
        {

        }

        private string _country;
        /// <summary>
        /// The billing profile is queried on first access and the result is cached for the life of
        /// the instance; if it returns null, nothing is cached and the next access queries again.
        /// </summary>
        private string Country => _country ?? (_country = GetPartnerCountry());

        /// <summary>
        /// With no offerInput, the result is every active or suspended subscription whose OfferId
        /// parses as a Guid. With an offer, the list is replaced by an offer match or a
        /// parent-chain match, and both start from all active or suspended subscriptions, so
        /// non-Guid offer ids can appear there.
        /// </summary>
        public List<MosSubscription> GetMosSubscriptions(Guid tenantId, O365Offer offerInput, List<O365Offer> parentOffers = null)
        {
            var result = new List<MosSubscription>();

            var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());
            var subscriptions = customer.Subscriptions.Get();

            // A null response yields an empty list, not an exception.
            if (subscriptions == null)
            {
                return result;
            }
            var activeSubscriptions = subscriptions.Items.Where(s => s.Status == SubscriptionStatus.Active || s.Status == SubscriptionStatus.Suspended).ToList();
            var activeNotTrialSubscriptions = activeSubscriptions.Where(s => Guid.TryParse(s.OfferId, out var id)).ToList();
            if (offerInput != null)
            {
                if (parentOffers == null || !parentOffers.Any())
                {
                    // Offer ids are compared case-insensitively. An offer id starting with
                    // "MS-AZR" also matches any subscription named "Azure plan", whatever that
                    // subscription's own OfferId is.
                    activeNotTrialSubscriptions = activeSubscriptions.Where(s =>
                        s.OfferId.EqualsCI(offerInput.OfferId) ||
                        (offerInput.OfferId.StartsWith("MS-AZR", StringComparison.OrdinalIgnoreCase) && s.OfferName.EqualsCI("Azure plan"))).ToList();
                }
                else
                {
                    var chainData = GetSubscriptionsByOffersChain(offerInput, parentOffers, activeSubscriptions);
                    // A null chain result becomes an empty list, so the loop below adds nothing.
                    activeNotTrialSubscriptions = chainData?.ToList() ?? new List<Subscription>();
                }
            }

            // The customer's offer catalog is loaded once, keyed by offer Id, to resolve URIs
            // without a call per subscription. ToDictionary throws if two offers share an Id.
            var offers = customer.Offers.Get().Items.ToDictionary(offer => offer.Id, offer => offer);
            foreach (var subscription in activeNotTrialSubscriptions)
            {
                var mosSubscription = Convert(subscription);
                var parentSubscriptionId = subscription.ParentSubscriptionId;
                // Walks up the parent links with one call per level and stops at a parent with an
                // empty ParentSubscriptionId. Example: A under B under C gives NameChain "A, u <-
                // B, u <- C, u" and OfferIdsChain "a:b:c".
                while (!string.IsNullOrEmpty(parentSubscriptionId))
                {
                    var parentSubscription = customer.Subscriptions.ById(parentSubscriptionId).Get();
                    mosSubscription.NameChain +=
                        $" <- {parentSubscription.OfferName}, {parentSubscription.UnitType}";
                    mosSubscription.OfferIdsChain +=
                        $":{parentSubscription.OfferId}";
                    parentSubscriptionId = parentSubscription.ParentSubscriptionId;
                }

                // The payer is PartnerIdOnRecord from the first line item of the subscription's
                // order. Null or empty gives Guid.Empty; any other value must be Guid text, or the
                // constructor throws.
                var payer = customer.Orders.ById(subscription.OrderId).Get().LineItems.FirstOrDefault()
                    ?.PartnerIdOnRecord;
                mosSubscription.Payer = string.IsNullOrEmpty(payer) ? Guid.Empty : new Guid(payer);

                // A catalog hit overwrites the URI that Convert took from the subscription's
                // links.
                if (offers.ContainsKey(subscription.OfferId))
                {
                    var offer = offers[subscription.OfferId];
                    mosSubscription.OfferUri = offer.Uri.ToString();
                }
                else
                {
                    // The fallback asks the country catalog. On any exception, OfferUri becomes
                    // the raw OfferId, and OfferIdsChain is replaced by the OfferId with colons
                    // turned into underscores ("x:y" becomes "x_y"), which drops the parent chain
                    // built above.
                    try
                    {
                        var offer =
                            UserPartnerOperations.Offers.ByCountry(Country)
                                .ById(subscription.OfferId).Get();
                        mosSubscription.OfferUri = offer?.Uri?.ToString();
                    }
                    catch (Exception)
                    {
                        mosSubscription.OfferUri = subscription.OfferId;
                        mosSubscription.OfferIdsChain = subscription.OfferId.Replace(":", "_");
                    }
                }

                result.Add(mosSubscription);
            }

            return result;
        }

        /// <summary>
        /// This starts with the subscriptions of offerInput. Each following offer joins the current
        /// rows (by their ParentSubscriptionId) to subscriptions of that offer (by Id). Each joined
        /// row keeps the child's Id but takes the parent's ParentSubscriptionId, so the next
        /// offer is matched one level higher. Example: offerInput A and parents [B, C] yield A
        /// subscriptions whose parent is a B subscription whose parent is a C subscription.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private static IEnumerable<Subscription> GetSubscriptionsByOffersChain(
            O365Offer offerInput, List<O365Offer> parentOffers, List<Subscription> subscriptions)
        {
            // Order matters: offerInput is matched first, then each parent offer one level higher,
            // in list order.
            var offers = new List<O365Offer> { offerInput };
            offers.AddRange(parentOffers);
            IEnumerable<Subscription> result = null;
            foreach (var offer in offers)
            {
                // Every level filters the same list, so a parent is only found if it is in the
                // caller's list of active or suspended subscriptions.
                var subscriptionsByOffer = subscriptions
                    .Where(s => s.OfferId.Equals(offer.OfferId, StringComparison.OrdinalIgnoreCase));
                // The first pass seeds the result with offerInput's own subscriptions. Later
                // passes inner-join, so a row whose parent is not of the current offer drops out.
                result = result == null
                    ? subscriptionsByOffer
                    : result.Join(subscriptionsByOffer, rs => rs.ParentSubscriptionId, ns => ns.Id, (rs, ns) => new Subscription
                    {
                        ParentSubscriptionId = ns.ParentSubscriptionId,
                        Id = rs.Id
                    });
            }

            // Each row is mapped back by Id to the child's own subscription. The query is deferred
            // and is evaluated against the subscriptions list when the caller enumerates it.
            return result?.Select(r => subscriptions.First(s => s.Id == r.Id));
        }

        /// <summary>
        /// Country comes from the address on the partner's billing profile; only the Country
        /// property calls this.
        /// </summary>
        private string GetPartnerCountry()
        {
            return UserPartnerOperations.Profiles.BillingProfile.Get().Address.Country;
        }

        /// <summary>
        /// A null subscription gives null. A non-Guid OrderId becomes Guid.Empty through TryParse,
        /// but Id must be Guid text. The offer link loses its query string ("…/offers/x?c=1"
        /// becomes "…/offers/x"). Active maps to Started, Suspended to Suspended, and any other
        /// status to Inactive. A null OfferId gives an empty OfferIdsChain.
        /// </summary>
        private MosSubscription Convert(Subscription subscription)
        {
            if (subscription == null) return null;

            Guid.TryParse(subscription.OrderId, out var orderId);
            return new MosSubscription
            {
                Id = new Guid(subscription.Id),
                OfferUri = subscription.Links.Offer?.Uri.ToString().Split('?')[0],
                OrderId = orderId,
                Quantity = subscription.Quantity,
                State = subscription.Status == SubscriptionStatus.Active
                    ? MosSubscriptionState.Started
                    : subscription.Status == SubscriptionStatus.Suspended
                        ? MosSubscriptionState.Suspended
                        : MosSubscriptionState.Inactive,
                SuspensionReason = subscription.SuspensionReasons?.FirstOrDefault(),
                StartDate = subscription.EffectiveStartDate,
                EndDate = subscription.CommitmentEndDate,
                NameChain = $"{subscription.OfferName}, {subscription.UnitType}",
                OfferIdsChain = $"{subscription.OfferId ?? ""}",
                FriendlyName = subscription.FriendlyName
            };
        }

        /// <summary>
        /// Builds a monthly order with a single line item whose offer id is upper-cased.
        /// parentOffers[0] is the direct parent offer, and the remaining entries are its ancestors,
        /// passed on as that offer's own chain.
        /// </summary>
        public void CreateOrder(Guid tenantId, O365Offer offer, int quantity, List<O365Offer> parentOffers = null)
        {
            var tenant = tenantId.ToString();
            var order = new Order
            {
                ReferenceCustomerId = tenant,
                BillingCycle = BillingCycleType.Monthly,
                LineItems = new List<OrderLineItem>
                {
                    new OrderLineItem
                    {
                        OfferId = offer.OfferId.ToUpper(),
                        FriendlyName = offer.DisplayName,
                        Quantity = quantity,
                    }
                }
            };
            if (parentOffers != null && parentOffers.Any())
            {
                var subscriptionWithParentOffersChain =
                    GetMosSubscriptions(tenantId, parentOffers[0], parentOffers.Skip(1).ToList()).FirstOrDefault();
                // ToArray copies references, so setting the property on element 0 changes the line
                // item held by the order. The parent id is written upper-case in "D" form, or null
                // when no parent subscription was found.
                order.LineItems.ToArray()[0].ParentSubscriptionId =
                    subscriptionWithParentOffersChain?.Id.ToString("D").ToUpper();

                var customer = UserPartnerOperations.Customers.ById(tenant);
                // When a parent subscription exists, the new line item is patched into the
                // parent's order and no new order is created. Otherwise control falls through to a
                // standalone order with no parent id.
                if (subscriptionWithParentOffersChain != null)
                {
                    customer.Orders.ById(subscriptionWithParentOffersChain?.OrderId.ToString())
                        .Patch(order);
                    return;
                }
            }

            UserPartnerOperations.Customers.ById(tenant).Orders.Create(order);
        }

        /// <summary>
        /// Builds one entry per license the user holds. OfferId is always the empty Guid's text,
        /// and each SKU id must be Guid text.
        /// </summary>
        public List<O365UserLicense> GetUserLicenses(Guid tenantId, string userPrincipalName, string userId)
        {
            userId = GetUserIdIfRequired(tenantId, userPrincipalName, userId);

            var licenses = UserPartnerOperations.Customers.ById(tenantId.ToString()).Users.ById(userId)
                .Licenses.Get().Items;
            var result = new List<O365UserLicense>();
            foreach (var license in licenses)
            {
                var userLicense = new O365UserLicense
                {
                    SkuId = new Guid(license.ProductSku.Id),
                    OfferId = Guid.Empty.ToString(),
                    Name = license.ProductSku.Name
                };
                result.Add(userLicense);
            }

            return result;
        }

        /// <summary>
        /// A non-empty userId is returned as given. Otherwise all of the tenant's users are listed
        /// and matched by principal name, ignoring case. No match returns null, which callers pass
        /// on to their ById calls.
        /// </summary>
        private string GetUserIdIfRequired(Guid tenantId, string userPrincipalName, string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                userId = UserPartnerOperations.Customers.ById(tenantId.ToString()).Users.Get()
                    .Items
                    .FirstOrDefault(u => u.UserPrincipalName.Equals(userPrincipalName, StringComparison.InvariantCultureIgnoreCase))?.Id;
            }

            return userId;
        }

        /// <summary>
        /// The license is found by comparing the SKU id with the Guid's "D" text, ignoring case; no
        /// match gives an empty list. IsInUse is true only when CapabilityStatus equals "Assigned",
        /// ignoring case.
        /// </summary>
        public List<O365LicenseServicePlan> GetUserLicenseServicePlans(Guid tenantId, string userPrincipalName, string userId, Guid skuId)
        {
            userId = GetUserIdIfRequired(tenantId, userPrincipalName, userId);
            var result = new List<O365LicenseServicePlan>();
            var license = UserPartnerOperations.Customers.ById(tenantId.ToString()).Users.ById(userId)
                .Licenses.Get().Items
                .FirstOrDefault(l => l.ProductSku.Id.Equals(skuId.ToString(), StringComparison.InvariantCultureIgnoreCase));
            if (license == null)
            {
                return result;
            }

            foreach (var item in license.ServicePlans)
            {
                var licensePlan = new O365LicenseServicePlan
                {
                    ServicePlanId = new Guid(item.Id),
                    ServicePlanName = item.ServiceName,
                    DisplayName = item.DisplayName,
                    IsInUse = item.CapabilityStatus.Equals("Assigned", StringComparison.CurrentCultureIgnoreCase),
                    TargetType = item.TargetType
                };
                result.Add(licensePlan);
            }

            return result;
        }

        /// <summary>
        /// Keys are subscription ids. The filter is the same one GetMosSubscriptions uses when no
        /// offer is given.
        /// </summary>
        public Dictionary<Guid, string> GetOfferIdsForSubscriptionIds(Guid tenantId)
        {
            return UserPartnerOperations.Customers.ById(tenantId.ToString()).Subscriptions.Get().Items
                .Where(s => Guid.TryParse(s.OfferId, out var id))
                .Where(s => s.Status == SubscriptionStatus.Suspended || s.Status == SubscriptionStatus.Active)
                .ToDictionary(s => new Guid(s.Id), s => s.OfferId);
        }

        /// <summary>
        /// Keys are offer ids, so two active or suspended subscriptions of the same offer make
        /// ToDictionary throw.
        /// </summary>
        public Dictionary<string, MosSubscription> GetSubscriptionDataForOfferIds(Guid tenantId)
        {
            return UserPartnerOperations.Customers.ById(tenantId.ToString()).Subscriptions.Get().Items
                .Where(s => Guid.TryParse(s.OfferId, out var id))
                .Where(s => s.Status == SubscriptionStatus.Suspended || s.Status == SubscriptionStatus.Active)
                .ToDictionary(s => s.OfferId, Convert);
        }

        /// <summary>
        /// Only Active subscriptions count here, not suspended ones. With totalOffersList, the
        /// customer's whole offer catalog is used instead of the country-catalog lookups of offers
        /// behind active subscriptions.
        /// </summary>
        public Dictionary<Guid, string> GetOfferIdsForProductIds(Guid tenantId, bool totalOffersList = false)
        {
            var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());
            var activeOfferIdsFromSubscriptions = customer.Subscriptions.Get().Items
                .Where(s => Guid.TryParse(s.OfferId, out var id))
                .Where(s => s.Status == SubscriptionStatus.Active)
                .Select(s => s.OfferId)
                .ToList();

            List<Offer> offers;
            if (totalOffersList)
            {
                offers = customer.Offers.Get().Items.ToList();
            }
            else
            {
                offers = new List<Offer>();
                foreach (var offerId in activeOfferIdsFromSubscriptions)
                {
                    var offer = UserPartnerOperations.Offers.ByCountry(Country).ById(offerId).Get();
                    if (offer != null)
                    {
                        offers.Add(offer);
                    }
                }
            }

            var result = new Dictionary<Guid, string>();
            // The first offer seen for a product wins. Example: offers X and Y of product P map P
            // to X.
            foreach (var offer in offers)
            {
                var productId = new Guid(offer.Product.Id);
                if (!result.ContainsKey(productId))
                {
                    result[productId] = offer.Id;
                }
            }

            return result;
        }

        /// <summary>
        /// Any exception, not only a missing user, returns false.
        /// </summary>
        public bool IsUserExists(Guid tenantId, string userId)
        {
            try
            {
                return UserPartnerOperations.Customers.ById(tenantId.ToString()).Users.ById(userId).Get() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The subscription is found by offer and optional parent chain. If more than one matches,
        /// or none, nothing is changed.
        /// </summary>
        public void UpdateSubscription(Guid tenantId, string offerId, int quantity, SubscriptionStateAction subscriptionAction, List<O365Offer> parentOffers = null)
        {
            var mosSubscriptions = GetMosSubscriptions(tenantId, new O365Offer { OfferId = offerId }, parentOffers);
            if (mosSubscriptions.Count > 1)
            {
                return;
            }
            var resultSubscription = mosSubscriptions.FirstOrDefault();
            if (resultSubscription != null)
            {
                var subscriptionId = resultSubscription.Id.ToString("D");
                UpdateSubscriptionById(tenantId, subscriptionId, quantity, subscriptionAction);
            }
        }

        /// <summary>
        /// Gets the current subscription, changes it according to the action, and patches the whole
        /// object back. An action outside these three cases changes nothing before the patch.
        /// </summary>
        public void UpdateSubscriptionById(Guid tenantId, string subscriptionId, int quantity, SubscriptionStateAction subscriptionAction)
        {
            var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());
            var subscription = customer.Subscriptions.ById(subscriptionId).Get();
            switch (subscriptionAction)
            {
                case SubscriptionStateAction.SetQuantity:
                    subscription.Quantity = quantity;
                    break;
                // Activating also sets the suspension reasons to CustomerRequest, and suspending
                // sets them to BillingProblem.
                case SubscriptionStateAction.SetActiveState:
                    subscription.Status = SubscriptionStatus.Active;
                    subscription.SuspensionReasons = new[] { SuspensionReason.CustomerRequest.ToString() };
                    break;
                case SubscriptionStateAction.SetInactiveState:
                    subscription.Status = SubscriptionStatus.Suspended;
                    subscription.SuspensionReasons = new[] { SuspensionReason.BillingProblem.ToString() };
                    break;
            }

            customer.Subscriptions.ById(subscriptionId).Patch(subscription);
        }

        /// <summary>
        /// Searches only the customer's offer catalog, matching the id case-insensitively, and
        /// returns null if it is absent. The product id must be Guid text.
        /// </summary>
        public Guid? GetOfferProductId(Guid tenantId, string offerId)
        {
            var offer = UserPartnerOperations.Customers.ById(tenantId.ToString()).Offers.Get().Items.FirstOrDefault(o => o.Id.Equals(offerId, StringComparison.InvariantCultureIgnoreCase));
            if (offer == null)
            {
                return null;
            }

            return new Guid(offer.Product.Id);
        }

        /// <summary>
        /// If any units are suspended, Quantity reports the suspended count and the state is
        /// "Suspended". Example: 3 suspended and 10 active give 3 and "Suspended"; 0 suspended and
        /// 10 active give 10 and "Active".
        /// </summary>
        public List<O365Entitlement> GetCustomerSubscribedSkus(Guid tenantId)
        {
            return UserPartnerOperations.Customers.ById(tenantId.ToString()).SubscribedSkus.Get().Items
                .Select(sku => new O365Entitlement
                {
                    Id = new Guid(sku.ProductSku.Id),
                    Name = sku.ProductSku.Name,
                    Quantity = sku.SuspendedUnits > 0 ? sku.SuspendedUnits : sku.ActiveUnits,
                    State = sku.SuspendedUnits > 0 ? "Suspended" : "Active"
                })
                .ToList();
        }

        /// <summary>
        /// One update can both remove and assign a SKU. If both are null, an empty update is sent.
        /// The SDK task is returned without being awaited, so callers see failures only when they
        /// await it.
        /// </summary>
        public Task ChangeLicensesOfUsers(Guid tenantId, string userPrincipalName, string userId, Guid? productSkuIdToAssign, Guid? productSkuIdToRemove, IEnumerable<string> excludedPlans = null)
        {
            userId = GetUserIdIfRequired(tenantId, userPrincipalName, userId);
            var licenseUpdate = new LicenseUpdate();
            var licenseAssignments = new List<LicenseAssignment>();
            if (productSkuIdToRemove != null)
            {
                licenseUpdate.LicensesToRemove = new List<string>() { productSkuIdToRemove.Value.ToString() };
            }

            if (productSkuIdToAssign != null)
            {
                var assignment = new LicenseAssignment
                {
                    SkuId = productSkuIdToAssign.Value.ToString(),
                    ExcludedPlans = excludedPlans
                };
                licenseAssignments.Add(assignment);
                licenseUpdate.LicensesToAssign = licenseAssignments;
            }

            return UserPartnerOperations.Customers.ById(tenantId.ToString()).Users.ById(userId).LicenseUpdates.CreateAsync(licenseUpdate);
        }

        /// <summary>
        /// Update user license service plans
        /// </summary>
        public Task ChangeLicenseServicePlans(Guid tenantId, string userPrincipalName, string userId, Guid? productSkuId, IEnumerable<string> excludedPlans = null)
        {
            // Reassigning the same SKU with a new excluded-plan list changes the plans. A null SKU
            // sends an update that assigns nothing.
            userId = GetUserIdIfRequired(tenantId, userPrincipalName, userId);
            var licenseUpdate = new LicenseUpdate();
            var licenseAssignments = new List<LicenseAssignment>();
            if (productSkuId != null)
            {
                var assignment = new LicenseAssignment
                {
                    SkuId = productSkuId.Value.ToString(),
                    ExcludedPlans = excludedPlans
                };
                licenseAssignments.Add(assignment);
                licenseUpdate.LicensesToAssign = licenseAssignments;
            }

            return UserPartnerOperations.Customers.ById(tenantId.ToString()).Users.ById(userId).LicenseUpdates.CreateAsync(licenseUpdate);
        }

        /// <summary>
        /// Looks the offer up in the partner's country catalog and copies its fields, including the
        /// prerequisite offer ids.
        /// </summary>
        public O365Offer GetOfferDetails(string offerId)
        {
            var offer = UserPartnerOperations.Offers.ByCountry(Country).ById(offerId).Get();

            return new O365Offer
            {
                OfferId = offer.Id,
                DisplayName = offer.Name,
                IsAddOn = offer.IsAddOn,
                OfferUrl = offer.Uri.ToString(),
                UnitType = offer.UnitType,
                PrerequisiteOffersIds = offer.PrerequisiteOffers.ToList()
            };
        }

        /// <summary>
        /// Lists the whole country catalog and maps each offer the same way GetOfferDetails does.
        /// </summary>
        public O365Offer[] GetOffersDetails()
        {
            var offers = UserPartnerOperations.Offers.ByCountry(Country).Get().Items;
            var o365Offers = new List<O365Offer>();
            foreach (var offer in offers)
            {
                o365Offers.Add(new O365Offer
                {
                    OfferId = offer.Id,
                    DisplayName = offer.Name,
                    IsAddOn = offer.IsAddOn,
                    OfferUrl = offer.Uri.ToString(),
                    UnitType = offer.UnitType,
                    PrerequisiteOffersIds = offer.PrerequisiteOffers.ToList()
                });
            }

            return o365Offers.ToArray();
        }
    }
}
