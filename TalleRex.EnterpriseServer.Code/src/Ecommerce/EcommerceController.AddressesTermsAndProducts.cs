/*
 * Exposes the ecommerce controller's operations on subscription billing addresses, tax nexus
 * addresses, invoice terms, products and prices, mostly by checking access where needed and
 * delegating to _ecommerceDataProvider. Billing address writes go through _securityContext first,
 * and an update takes its owner from the stored record rather than from the caller's model.
 * Pricing updates validate their input and check the caller against the hosting plan's owner. They
 * then re-price inside a task whose log records each change. The reconciliation report groups
 * linked offer rows by plan, adds price-row usage and per-period offer prices from the private
 * offer-id helpers, and hands each plan to ClassifyReconciliation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Comments;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.Providers.ResultObjects;
using System.Data;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    public partial class EcommerceController : IEcommerceController
    {
        public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            // Access is checked against the UserId and SubscriptionId carried by the new address,
            // so both must be set before the call; a denied check stops the insert.
            _securityContext.CheckAccessToEcSubscription(address.UserId, address.SubscriptionId);

            _ecommerceDataProvider.CreateEcSubscriptionBillingAddress(address);
        }

        public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            (int UserId, int SubscriptionId)? owner = _securityContext.GetBillingAddressOwner(address.Id);
            // The owner is looked up from the stored record for address.Id, not taken from the
            // incoming model, so editing UserId or SubscriptionId in the request does not change
            // which subscription is checked.
            if (owner == null)
            {
                // unknown id – as sensitive as a wrong subscription
                throw new UnauthorizedAccessException("Access to the subscription is denied.");
            }

            _securityContext.CheckAccessToEcSubscription(owner.Value.UserId, owner.Value.SubscriptionId);

            // rewrite the provided model with the known values
            address.UserId = owner.Value.UserId;
            // Overwriting the model's owner fields means the update writes back the stored owner,
            // so it cannot move the address to another user or subscription.
            address.SubscriptionId = owner.Value.SubscriptionId;

            _ecommerceDataProvider.UpdateEcSubscriptionBillingAddress(address);
        }
        /// <summary>
        /// The nexus address and invoice term operations below hand their arguments straight to the
        /// data provider with no checks at this level.
        /// </summary>
        public void CreateEcNexusAddress(TaxJarAddress address) => _ecommerceDataProvider.CreateEcNexusAddress(address);

        public void UpdateEcNexusAddress(TaxJarAddress address) => _ecommerceDataProvider.UpdateEcNexusAddress(address);

        public void DeleteEcNexusAddress(int id) => _ecommerceDataProvider.DeleteEcNexusAddress(id);

        public TaxJarAddress[] GetEcNexusAddresses() => _ecommerceDataProvider.GetEcNexusAddresses();

        public TaxJarAddress GetEcNexusAddress(int id) => _ecommerceDataProvider.GetEcNexusAddress(id);

        public void CreateEcInvoiceTerm(InvoiceTerm term) => _ecommerceDataProvider.CreateEcInvoiceTerm(term);

        public void UpdateEcInvoiceTerm(InvoiceTerm term) => _ecommerceDataProvider.UpdateEcInvoiceTerm(term);

        public void SetEcDefaultInvoiceTerm(int id) => _ecommerceDataProvider.SetEcDefaultInvoiceTerm(id);

        public void DeleteEcInvoiceTerm(int id) => _ecommerceDataProvider.DeleteEcInvoiceTerm(id);

        public InvoiceTerm[] GetEcInvoiceTerms() => _ecommerceDataProvider.GetEcInvoiceTerms();

        public InvoiceTerm GetEcInvoiceTerm(int id) => _ecommerceDataProvider.GetEcInvoiceTerm(id);

        public InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            InvoiceTerm result = null;
            InvoiceTerm[] invoiceTerms = GetEcInvoiceTerms();
            var userSettings = _userController.Value.GetUserSettings(userId, UserSettings.EC_CREDIT_LIMIT_POLICY);

            // The setting is matched against TermId only when it has a value. A value matching no
            // term leaves result null, so a setting of 7 with terms 1 and 2 falls through to the
            // default.
            if (userSettings[UserSettings.EC_CREDIT_LIMIT_POLICY_InvoiceTerms] != null)
            {
                result = invoiceTerms.Where(x => x.TermId == userSettings.GetInt(UserSettings.EC_CREDIT_LIMIT_POLICY_InvoiceTerms)).FirstOrDefault();
            }

            // First rather than FirstOrDefault means that when no matching term was found and no
            // term has IsDefault set, this throws InvalidOperationException instead of returning
            // null.
            if (result == null)
                result = invoiceTerms.Where(x => x.IsDefault).First();

            return result;
        }

        public Product[] GetCustomerProducts(int userId, bool isAddon, bool? visibleInMarketPlace)
        {
            // Products are read for the user returned by Owner on the EcommerceUser built for
            // userId; when Owner is null the given userId is used as is.
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;

            return _ecommerceDataProvider.GetProducts(user == null ? userId : user.UserId, isAddon, visibleInMarketPlace);
        }

        /// <summary>
        /// Unlike GetCustomerProducts, the given userId goes to the provider directly with no Owner
        /// lookup.
        /// </summary>
        public Product[] GetAdminProducts(int userId, bool isAddon, bool? visibleInMarketPlace)
        {
            return _ecommerceDataProvider.GetProducts(userId, isAddon, visibleInMarketPlace);
        }

        public Product[] GetAddonProducts(int planId, bool includeDomains, bool? visibleInMarketPlace)
        {
            return _ecommerceDataProvider.GetAddonProducts(planId, includeDomains, visibleInMarketPlace);
        }

        public bool IsDomainProduct(int planId)
        {
            return _ecommerceDataProvider.IsDomainProduct(planId);
        }

        public Product GetEcProduct(int planId)
        {
            // The false flag leaves archived prices out; GetEcProductWitArchivedPrices passes true
            // to include them.
            return _ecommerceDataProvider.GetProduct(planId, false);
        }

        public Product GetEcProductWitArchivedPrices(int planId)
        {
            return _ecommerceDataProvider.GetProduct(planId, true);
        }

        public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
        {
            return _ecommerceDataProvider.GetProductPrices(planId, includeArchivedPrices).ToArray();
        }

        public ProductPrice GetProductPrice(int priceId)
        {
            return _ecommerceDataProvider.GetProductPrice(priceId);
        }

        public void CreateEcProduct(Product product)
        {
            // Validation runs before the write, so a product rejected by ValidateProduct never
            // reaches the data provider; UpdateEcProduct keeps the same order.
            ValidateProduct(product);

            _ecommerceDataProvider.CreateProduct(product);
        }

        public void UpdateEcProduct(Product product)
        {
            ValidateProduct(product);

            _ecommerceDataProvider.UpdateProduct(product);
        }

        /// <summary>
        /// Re-prices the product's pricing rows and, when given, the hosting plan's cost. A change beyond 3 per row
        /// must be acknowledged with <paramref name="allowLargeChange"/>.
        /// </summary>
        public List<EcPriceChange> SetEcProductPricing(int planId, decimal? cost, EcPriceUpdate[] prices, bool allowLargeChange)
        {
            // A null or empty list is rejected, so the task below always has at least one row to
            // re-price.
            if (prices == null || prices.Length == 0)
                throw new ArgumentException("At least one price update is required.", nameof(prices));

            // Each price row may be updated once per call; PriceIds 4, 4, 9 give 2 distinct values
            // against a length of 3 and throw.
            if (prices.Select(o => o.PriceId).Distinct().Count() != prices.Length)
                throw new ArgumentException("The same PriceId appears more than once.", nameof(prices));

            // A null cost compares false here and passes, so leaving cost null skips the cost log
            // line below.
            if (cost < Decimal.Zero) throw new ArgumentException("Cost cannot be negative.", nameof(cost));

            HostingPlanInfo plan = _packageController.Value.GetHostingPlan(planId) ?? throw new ArgumentException($"Hosting plan {planId} was not found.", nameof(planId));

            // Callers outside the administrator role must have access to the plan owner's user id,
            // or business error -4100 is thrown before any task starts.
            if (!_securityContext.User.IsInRole(SecurityContext.ROLE_ADMINISTRATOR) && !_securityContext.HasAccessToUserId(plan.UserId))
                throw BusinessErrorCodes.Exception(-4100);

            // The task scope is keyed by planId, and the log lines written below belong to it.
            using (var sw = _taskManager.StartTask("ECOMMERCE", "SetEcProductPricing", planId))
            {
                // The threshold passed to the provider is 3, or zero when allowLargeChange is set;
                // the provider returns the rows it changed.
                var changes = _ecommerceDataProvider.SetProductPricing(planId, cost, prices, allowLargeChange ? decimal.Zero : 3m);

                // One log line per returned change, e.g. "(planId: 5, priceId: 12): 9.99 ->
                // 11.99".
                foreach (var change in changes)
                {
                    var (priceId, oldPrice, newPrice) = (change.PriceId, change.OldPrice, change.NewPrice);
                    _taskManager.Write($"SetEcProductPricing (planId: {planId}, priceId: {priceId}): {oldPrice} -> {newPrice}");
                }

                if (cost != null)
                    _taskManager.Write($"SetEcProductPricing (planId: {planId}): cost -> {cost}");

                // Each changed row is mapped to an EcPriceChange holding its id and the old and
                // new price.
                return changes.Select(o => new EcPriceChange { PriceId = o.PriceId, OldPrice = o.OldPrice, NewPrice = o.NewPrice }).ToList();
            }
        }

        /// <summary>
        /// Compares the linked add-on offers against what the panel has provisioned, per hosting plan. Offer prices
        /// are normalized to the offer's billing period. Plans with issues come first.
        /// </summary>
        public List<EcMosAddonReconciliation> GetEcMosReconciliation(int? planId = null)
        {
            // With planId null every linked row is kept; otherwise only rows of that plan remain.
            List<EcMosOfferLinkRow> rows = _ecommerceDataProvider.GetMosOfferAddonLinks().Where(o => !planId.HasValue || o.PlanId == planId.Value).ToList();

            // With no rows there are no plans, so the price lookups below are skipped.
            if (rows.Count == 0)
                return new List<EcMosAddonReconciliation>();

            // Prices are fetched once for all distinct origins. Offer ids with fewer than two
            // segments give a null origin and are dropped before the query.
            Dictionary<string, (decimal? ListPrice, decimal? ErpPrice, string PriceListName)> offerPrices = _ecommerceDataProvider
                .GetOfferPricesByOrigin(rows.Select(o => OfferOrigin(o.OfferId)).Where(o => o != null).Distinct().ToArray());

            var result = new List<EcMosAddonReconciliation>();

            foreach (var group in rows.GroupBy(o => o.PlanId))
            {
                // Plan name, stored cost and provisioned package count are read from the first row
                // of the plan's group.
                EcMosOfferLinkRow first = group.First();

                var reconciliation = new EcMosAddonReconciliation
                {
                    PlanId = group.Key,
                    PlanName = first.PlanName,
                    StoredCost = first.StoredCost,
                    ProvisionedPackages = first.ProvisionedPackages
                };

                // Archived prices are excluded. A plan with no remaining price row gets
                // HasEcommerceProduct false.
                List<ProductPrice> priceRows = _ecommerceDataProvider.GetProductPrices(group.Key, false);
                reconciliation.HasEcommerceProduct = priceRows.Count > 0;

                // How many active subscriptions use each price row.
                Dictionary<int, int> activeCounts = _ecommerceDataProvider.GetActiveSubscriptionCountsForPrices(priceRows.Select(o => o.PriceId).ToArray());
                // A price row absent from activeCounts counts as 0 subscriptions, and a null Price
                // is reported as 0.
                reconciliation.PriceRows = priceRows.Select(o => new EcPriceRowUsage
                {
                    PriceId = o.PriceId,
                    Name = o.Name,
                    Price = o.Price ?? Decimal.Zero,
                    Disabled = o.Disabled,
                    ActiveSubscriptions = activeCounts.TryGetValue(o.PriceId, out int used) ? used : 0
                }).ToList();
                // The plan total is the sum over its price rows, e.g. rows used by 3 and 2
                // subscriptions give 5.
                reconciliation.ActiveSubscriptions = reconciliation.PriceRows.Sum(o => o.ActiveSubscriptions);

                foreach (EcMosOfferLinkRow row in group)
                {
                    // The billing plan is read once and used for both BillingPlan and
                    // ExpectedInterval.
                    string billingPlan = OfferBillingPlan(row.OfferId);

                    // CspCost and Msrp are the row's list and ERP prices converted by PerPeriod to
                    // the offer's billing period.
                    reconciliation.Offers.Add(new EcMosOfferLink
                    {
                        OfferId = row.OfferId,
                        OfferName = row.OfferName,
                        OfferIsAddon = row.OfferIsAddon,
                        TermDuration = OfferTerm(row.OfferId),
                        BillingPlan = billingPlan,
                        Seats = row.Seats,
                        QuotaId = row.QuotaId,
                        QuotaName = row.QuotaName,
                        CspCost = PerPeriod(row.ListPrice, row.OfferId),
                        Msrp = PerPeriod(row.ErpPrice, row.OfferId),
                        ExpectedInterval = ExpectedInterval(billingPlan)
                    });
                }

                // ClassifyReconciliation gets the finished plan with its offers and price rows,
                // plus the shared origin price map; the final ordering reads the Issues on each
                // plan.
                ClassifyReconciliation(reconciliation, offerPrices);

                result.Add(reconciliation);
            }

            // false sorts before true, so plans with at least one issue come first, and each part
            // is ordered by PlanId.
            return result.OrderBy(o => o.Issues.Count == 0).ThenBy(o => o.PlanId).ToList();
        }

        /// <summary>
        /// The offer's origin: the first two '/'-separated segments of the offer id, or null if there are fewer.
        /// </summary>
        private static string OfferOrigin(string offerId)
        {
            // A null id is split as empty, giving one part and so a null origin; "A/B/P1Y/Annual"
            // gives "A/B".
            string[] parts = (offerId ?? String.Empty).Split('/');

            return parts.Length > 1 ? parts[0] + "/" + parts[1] : null;
        }

        private static string OfferTerm(string offerId)
        {
            // Third segment or empty: "A/B/P1Y/Annual" gives "P1Y", and "A/B" gives "".
            string[] parts = (offerId ?? String.Empty).Split('/');

            return parts.Length > 2 ? parts[2] : String.Empty;
        }

        private static string OfferBillingPlan(string offerId)
        {
            // Fourth segment or empty: "A/B/P1Y/Annual" gives "Annual", and an id with three
            // segments gives "".
            string[] parts = (offerId ?? String.Empty).Split('/');

            return parts.Length > 3 ? parts[3] : String.Empty;
        }

        private static string ExpectedInterval(string billingPlan)
        {
            // Only "Annual" or "Yearly", in any letter case, map to "1 Year"; anything else,
            // including an empty billing plan, maps to "1 Month".
            return String.Equals(billingPlan, "Annual", StringComparison.OrdinalIgnoreCase) || String.Equals(billingPlan, "Yearly", StringComparison.OrdinalIgnoreCase)
                ? "1 Year"
                : "1 Month";
        }

        /// <summary>
        /// Normalizes an amount to the offer's billing period. A P1Y term amount is taken as yearly, any other as
        /// monthly; the result is yearly for annual billing and monthly otherwise. A null amount stays null.
        /// </summary>
        private static decimal? PerPeriod(decimal? amount, string offerId)
        {
            if (amount == null)
                return null;

            // Traced: amount 10 with term P1M gives 120 after the multiply, then 10 for Monthly
            // billing or 120 for Annual. Amount 120 with term P1Y stays 120 for Annual and becomes
            // 10 for Monthly.
            bool oneYearTerm = String.Equals(OfferTerm(offerId), "P1Y", StringComparison.OrdinalIgnoreCase);
            bool expectedIsYearly = ExpectedInterval(OfferBillingPlan(offerId)) == "1 Year";
            decimal monthly = oneYearTerm ? amount.Value : amount.Value * 12;

            // Rounding is to two places, so a value of 100 divided for monthly billing returns
            // 8.33.
            return Decimal.Round(expectedIsYearly ? monthly : monthly / 12, 2);
        }
    }
}
