using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Filters are applied in sequence, each narrowing the previous result. With a filter that
        /// has no values set, the offers come back unchanged.
        /// </summary>
        private O365Offer[] AddFilterToO365Offers(O365OffersFilter filter, O365Offer[] offers)
        {
            if (!string.IsNullOrEmpty(filter.Query))
            {
                // Matching is a case-insensitive substring search on the display name only. The
                // offer ID is not searched.
                offers = offers.Where(offer => offer.DisplayName.IndexOf(filter.Query, StringComparison.InvariantCultureIgnoreCase) > -1).ToArray();
            }

            // Flag filters accept "on" (form checkbox style) or "true", case-insensitively. Any
            // other value, including null, leaves the filter off.
            if (filter.NewCommerce != null && (filter.NewCommerce.EqualsCI("on") || filter.NewCommerce.EqualsCI("true")))
            {
                // This predicate keeps every offer, so the NewCommerce flag does not narrow the
                // result.
                offers = offers.Where(o => true).ToArray();
            }

            if (filter.NotAvailable != null && (filter.NotAvailable.EqualsCI("on") || filter.NotAvailable.EqualsCI("true")))
            {
                offers = offers.Where(o => o.IsNotAvailableForPurchase).ToArray();
            }

            if (filter.OnlyInUse != null && (filter.OnlyInUse.EqualsCI("on") || filter.OnlyInUse.EqualsCI("true")))
            {
                // Offers in use are fetched only when this filter is on. The lookup scans this
                // list once per offer.
                var offersInUse = _microsoftOnlineServicesController.Value.GetO365OffersInUse();
                offers = offers.Where(o => offersInUse.Any(oiu => oiu.OfferId == o.OfferId)).ToArray();
            }

            if (!string.IsNullOrEmpty(filter.ResourceGroup))
            {
                // An offer is kept if any of its resource groups matches by name,
                // case-insensitively.
                offers = offers.Where(o => o.ResourceGroups.Any(r => r.Name.EqualsCI(filter.ResourceGroup))).ToArray();
            }

            return offers;
        }

        private IEnumerable<ExcelSheetColumn> GenerateExcelOffersSheet(O365Offer[] offers)
        {
            var displayNameColumn = new ExcelSheetColumn { Name = "Display Name", Width = 80, Values = new List<string>() };
            var offerIdColumn = new ExcelSheetColumn { Name = "Offer ID", Width = 40, Values = new List<string>() };
            var newCommerceColumn = new ExcelSheetColumn { Name = "New Commerce", Width = 20, Values = new List<string>() };
            var licenseTypeColumn = new ExcelSheetColumn { Name = "License Type", Width = 20, Values = new List<string>() };
            var termDurationColumn = new ExcelSheetColumn { Name = "Term Duration", Width = 20, Values = new List<string>() };
            var billingPlanColumn = new ExcelSheetColumn { Name = "Billing Plan", Width = 20, Values = new List<string>() };
            var addOnColumn = new ExcelSheetColumn { Name = "Add-On", Width = 20, Values = new List<string>() };
            var availableColumn = new ExcelSheetColumn { Name = "Available", Width = 20, Values = new List<string>() };
            var resourceGroupItemsColumn = new ExcelSheetColumn { Name = "Resource Groups", Width = 40, Values = new List<string>() };
            var availableHostingPlansColumn = new ExcelSheetColumn { Name = "Hosting Plans", Width = 50, Values = new List<string>() };
            var speedUpOfferColumn = new ExcelSheetColumn { Name = "Upgrade Offers", Width = 50, Values = new List<string>() };
            var ourPriceColumn = new ExcelSheetColumn { Name = "Our Price, $", Width = 20, Values = new List<string>() };
            var customerPriceColumn = new ExcelSheetColumn { Name = "Price to Customer, $", Width = 20, Values = new List<string>() };

            var isAdministrator = _securityContext.IsAdministrator;
            var reachableOwners = new Dictionary<int, bool>();
            using (var db = _dbContextFactory.Create())
            {
                foreach (var offer in offers)
                {
                    // Hosting plans that are not reachable are dropped, so the column can be empty
                    // even when plans reference the offer.
                    var availableHostingPlans = GetHostingPlansForO365Offer(offer.OfferId).Where(IsHostingPlanReachable);
                    // Upgrade offers come from the offer's references, resolved through their
                    // BaseOfferId. Only those still valid for purchase are listed.
                    var speedUpOffers = _microsoftOnlineServicesController.Value.GetOfferReferences(offer.OfferId).Select(of => _microsoftOnlineServicesController.Value.GetO365Offer(of.BaseOfferId))
                        .Where(of => of.ValidForPurchase).ToArray();
                    // Only the "WW" price row is used. If an offer has none, both price cells show
                    // 0 rather than being left empty.
                    var offerPrice = _microsoftOnlineServicesController.Value.GetO365OfferPrices(offer.OfferId).FirstOrDefault(op => op.Currency.EqualsCI("USD")); // O365OfferPrice has no market column (TalleRex.EnterpriseServer.DataBase neither); the WW row is the USD one the "$" columns show
                    displayNameColumn.Values.Add(offer.DisplayName);
                    offerIdColumn.Values.Add(offer.OfferId);
                    // Every exported offer is marked "Yes" here, whatever its data says.
                    newCommerceColumn.Values.Add(ExcelReportGenerator.CenterAlign + "Yes");
                    licenseTypeColumn.Values.Add(offer.LicenseAgreementType.ToString());
                    termDurationColumn.Values.Add(offer.TermDuration);
                    billingPlanColumn.Values.Add(offer.BillingPlan);
                    addOnColumn.Values.Add(ExcelReportGenerator.CenterAlign + (offer.IsAddOn ? "Add-On" : ""));
                    availableColumn.Values.Add(ExcelReportGenerator.CenterAlign + (offer.IsNotAvailableForPurchase ? "No" : "Yes"));
                    resourceGroupItemsColumn.Values.Add(string.Join(", ", offer.ResourceGroups.Select(r => r.Name)));
                    // HostingPlanInfo has no ItemTypeName (nor TalleRex.EnterpriseServer.DataBase a column); the plan kind is its IsAddon flag.
                    availableHostingPlansColumn.Values.Add(string.Join(", ", availableHostingPlans.Select(hp => $"{hp.PlanName} ({(hp.IsAddon ? "Add-on" : "Hosting Plan")})")));
                    speedUpOfferColumn.Values.Add(string.Join(", ", speedUpOffers.Select(so => so.DisplayName)));
                    // Number2 is a prefix the report generator reads as a two-decimal number
                    // format; CenterAlign works the same way for alignment.
                    ourPriceColumn.Values.Add($"{ExcelReportGenerator.Number2}{offerPrice?.ListPrice ?? 0}");
                    customerPriceColumn.Values.Add($"{ExcelReportGenerator.Number2}{offerPrice?.ErpPrice ?? 0}");
                }
            }

            // Column order here is the sheet order, so prices sit right after the display name.
            // Each column was filled with exactly one value per offer above, so rows stay aligned
            // whatever is removed.
            var result = new List<ExcelSheetColumn> {displayNameColumn, ourPriceColumn, customerPriceColumn, offerIdColumn, newCommerceColumn, licenseTypeColumn, termDurationColumn, billingPlanColumn, addOnColumn, availableColumn, resourceGroupItemsColumn, availableHostingPlansColumn, speedUpOfferColumn};
            // Non-administrators lose only the "Our Price" column (the list price). The customer
            // price column is always kept.
            if (!isAdministrator)
            {
                result.Remove(ourPriceColumn);
            }

            return result;
        }

        public MosSubscription[] GetMosSubscriptions(int itemId)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var org, itemId);

            // External tenants, and items with no service or organization, give an empty array
            // instead of null, so callers can enumerate the result directly.
            if (service == null || org == null || org.IsExternalTenantBool)
            {
                return Array.Empty<MosSubscription>();
            }

            return service.GetMosSubscriptions(org);
        }

        /// <summary>
        /// Same guards as GetMosSubscriptions. The filtering and simplification themselves are left
        /// to the service.
        /// </summary>
        public MosSubscription[] GetMosSubscriptionsSimplify(int itemId, bool activeSubscriptionsOnly)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var org, itemId);

            if (service == null || org == null || org.IsExternalTenantBool)
            {
                return Array.Empty<MosSubscription>();
            }

            return service.GetMosSubscriptionsSimplify(org, activeSubscriptionsOnly);
        }

        public HostingPlanInfo[] GetHostingPlansForO365Offer(string offerId)
        {
            return _dataProvider.GetHostingPlansForO365Offer(offerId);
        }
    }
}
