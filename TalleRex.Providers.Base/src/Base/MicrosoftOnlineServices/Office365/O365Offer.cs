using System;
using System.Collections.Generic;
using System.Linq;
using StringComparison = System.StringComparison;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    /// <summary>
    /// Simple domain model version of an Office 365 product information.
    /// </summary>
    public class O365Offer {

        /// <summary>
        ///   Azure license offer ID prefix.
        /// </summary>
        private const string AzurePlanOfferIdPrefix = "DZH318Z0BPS6";

        /// <summary>
        ///   External offer suffix.
        /// </summary>
        private const string ExternalSuffix = "(External)";

        /// <summary>
        /// Cached split of OfferId; the cache is not reset, so OfferId must be final before any
        /// derived property is read.
        /// </summary>
        private string[] _offerIdArray = null;

        /// <summary>
        ///   Suffix to be appended to renewing offers.
        /// </summary>
        public static string RenewingSuffix {
            get {
                return "(Unavailable - Renewal in Progress)";
            }
        }

        /// <summary>
        ///   Creates an empty offer.
        /// </summary>
        public O365Offer() {
            this.Prices = new List<O365OfferPrice>();
            this.PrerequisiteOffersIds = new List<string>();
            this.PrerequisiteOffers = new List<O365Offer>();
            this._offerIdArray = null;
        }

        public O365Offer(string offerId) {
            this.Prices = new List<O365OfferPrice>();
            this.PrerequisiteOffersIds = new List<string>();
            this.PrerequisiteOffers = new List<O365Offer>();
            this._offerIdArray = null;
            this.OfferId = offerId;
        }

        public string OfferId { get; set; }

        /// <summary>
        /// Gets the offer ID split into array.
        /// </summary>
        private string[] OfferIdArray {
            get {
                // Drops everything after the first ':' and splits on '/'. "P/S/P1M/Monthly:x"
                // gives ProductId "P", SkuId "S", TermDuration "P1M", BillingPlan "Monthly". A
                // null OfferId throws here.
                return _offerIdArray ?? (_offerIdArray = OfferId.Split(':')[0].Split('/'));
            }
        }

        /// <summary>
        /// Gets the offer product ID.
        /// </summary>
        public string ProductId {
            get {
                return this.OfferIdArray[0];
            }
        }

        /// <summary>
        /// Gets the offer Sku Id.
        /// </summary>
        public string SkuId {
            get {
                // Missing segments read as empty strings, never null, so the Equals calls in
                // IsEqual cannot hit null.
                return this.OfferIdArray.Length > 1 ? this.OfferIdArray[1] : string.Empty;
            }
        }

        /// <summary>
        /// Gets the offer time duration in months eg: 1, 3, 12.
        /// </summary>
        public string TermDuration {
            get {
                return this.OfferIdArray.Length > 2 ? this.OfferIdArray[2] : string.Empty;
            }
        }

        /// <summary>
        /// Gets the offer billing plan aka [Monthly|Annual].
        /// </summary>
        public string BillingPlan {
            get {
                return this.OfferIdArray.Length > 3 ? this.OfferIdArray[3] : string.Empty;
            }
        }

        /// <summary>
        /// Gets the offer ID origin.
        /// </summary>
        public string OfferIdOrigin {
            get {
                // Product and SKU without term or billing, so "P/S/P1M/Monthly" gives "P/S". With
                // only "P" it gives "P/".
                return this.OfferIdArray[0] + "/" + this.SkuId;
            }
        }

        /// <summary>
        ///   Readable description for the service offer.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the offer display name extra.
        /// </summary>
        public string DisplayNameExtra {
            get {
                // The suffix already starts with a space, so the result holds two spaces, e.g.
                // "Name  P1M/Monthly".
                return this.DisplayName + " " + this.DisplayNameExtraSuffix;
            }
        }

        /// <summary>
        /// Gets the offer external display name extra.
        /// </summary>
        public string DisplayNameWithExternalExtra {
            get {
                // A non-external offer keeps its plain name; only external offers get the "
                // (External)" suffix.
                return this.IsExternal ? this.DisplayName + " " + this.DisplayNameExtraSuffix : this.DisplayName;
            }
        }

        public string DisplayNameExtraSuffix {
            get {
                // "P/S/P1M/Annual" gives " P1M/Annual"; an offer id without a term gives "
                // (External)".
                return this.IsExternal ? " " + ExternalSuffix : " " + this.TermDuration + "/" + this.BillingPlan;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the product is external.
        /// </summary>
        public bool IsExternal {
            get {
                // An offer id with fewer than three segments, or an empty third one, counts as
                // external.
                return string.IsNullOrEmpty(this.TermDuration);
            }
        }

        public bool IsPerpetual {
            get {
                // Compares only the fourth segment, so a short offer id is never perpetual.
                return this.BillingPlan.Equals("OneTime", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Decorates the offer description with the offer suffix and label.
        /// </summary>
        /// <param name="description">Description of the offer.</param>
        /// <returns></returns>
        public string DecorateOfferDescription(string description) {
            // The marker is only re-added when it ended the text; one found elsewhere is removed
            // for good.
            bool hasSeatsSuffix = description.EndsWith(", seats", StringComparison.InvariantCultureIgnoreCase);

            // Every occurrence is removed so the suffix lands before the single trailing ",
            // seats". "Office, seats" gives "Office P1M/Monthly, seats".
            var cleanedDescription = description.Replace(", seats", "");

            return cleanedDescription + this.DisplayNameExtraSuffix + this.NewCommerceTextLabel + (hasSeatsSuffix ? ", seats" : "");
        }

        public string OfferUrl { get; set; }

        /// <summary>
        /// Gets the product SKU id from the OfferURL.
        /// </summary>
        public string ProductSkuId {
            get {
                // Last path segment of the URL; null when OfferUrl is null, and empty when the URL
                // ends with '/'.
                return this.OfferUrl?.Split('/').Last();
            }
        }

        /// <summary>
        /// Gets or sets the license agreement type.
        /// </summary>
        public O365AgreementType LicenseAgreementType { get; set; }

        public List<O365OfferPrice> Prices { get; set; }

        public List<O365ResourceGroup> ResourceGroups { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is an add-on.
        /// </summary>
        public bool IsAddOn { get; set; }

        /// <summary>
        /// Gets or sets the unit type of the license eg: seats, instances.
        /// </summary>
        public string UnitType { get; set; }

        /// <summary>
        /// Gets or sets the prerequisite offers ID.
        /// </summary>
        public List<string> PrerequisiteOffersIds { get; set; }

        /// <summary>
        /// Gets or sets the prerequisite offers.
        /// </summary>
        public List<O365Offer> PrerequisiteOffers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the offer is not available for purchase presently.
        /// </summary>
        public bool IsNotAvailableForPurchase { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the full quota is always used.
        /// </summary>
        public bool AlwaysFullQuota { get; set; }

        /// <summary>
        /// Gets recursively all the prerequisite offers and return the search results.
        /// </summary>
        /// <param name="offer">The base offer.</param>
        /// <returns></returns>
        public static List<List<O365Offer>> GetPrerequisiteOffersInfo(O365Offer offer) {
            // Each inner list is a chain starting with the given offer and ending at a base offer
            // that is not an add-on.
            var allOffers = new List<List<O365Offer>>();

            // If this offer is add-on, recursively get all the prerequisite offers.
            if (offer.IsAddOn) {
                // Only add-ons expand; a non-add-on returns an empty list, which the caller reads
                // as a chain end. A cycle of add-ons would recurse without end.
                foreach (var subOffer in offer.PrerequisiteOffers) {
                    var subOfferInfo = GetPrerequisiteOffersInfo(subOffer);

                    if (subOfferInfo.Any()) {
                        foreach (var subOfferList in subOfferInfo) {
                            var mergedOffers = new List<O365Offer> {
                                offer
                            };
                            mergedOffers.AddRange(subOfferList);
                            allOffers.Add(mergedOffers);
                        }
                    } else {
                        // The prerequisite is not an add-on, so the chain stops at it.
                        allOffers.Add(new List<O365Offer> {
                            offer,
                            subOffer
                        });
                    }
                }
            }

            var filteredInfo = new List<List<O365Offer>>();

            // Shortest chains first, so of chains sharing the same first and last offer only the
            // shortest is kept. [A,B,C] is dropped when [A,C] exists.
            foreach (var offersList in allOffers.OrderBy(o => o.Count)) {
                if (filteredInfo.All(r => r.First().OfferId != offersList.First().OfferId || r.Last().OfferId != offersList.Last().OfferId)) {
                    filteredInfo.Add(offersList);
                }
            }

            return filteredInfo;
        }

        /// <summary>
        ///   Check if on OfferId is a new commerce offer or not.
        /// </summary>
        /// <param name="offerId"> Offer identifier to be checked. </param>
        /// <returns> Returns true/false flag for new commerce offer detection. </returns>
        public static bool OfferIdIsNewCommerce(string offerId) {
            Guid guid;
            // Only the part before ':' is tested. A GUID-form id is treated as legacy, and Azure
            // plan ids are excluded. A null id throws.
            return !Guid.TryParse(offerId.Split(':').First(), out guid) && !IsAzureOffer(offerId);
        }

        /// <summary>
        /// Gets label HTML string stating it is a new commerce offer.
        /// </summary>
        public string NewCommerceHtmlLabel {
            get {
                // Always empty, so the labels add nothing to names or descriptions.
                return string.Empty;
            }
        }

        /// <summary>
        ///   Returns label string stating it is a new commerce offer.
        /// </summary>
        /// <param name="offerId"> The offerId to check if its a new commerce one. </param>
        public static string GetNewCommerceTextLabel(string offerId) {
            return string.Empty;
        }

        /// <summary>
        /// Gets label string stating it is a new commerce offer.
        /// </summary>
        public string NewCommerceTextLabel {
            get {
                return GetNewCommerceTextLabel(OfferId);
            }
        }

        /// <summary>
        ///   Gets a value determining whether an offer is an azure offer.
        /// </summary>
        public bool IsAzure {
            get {
                // Also matches by display name, so an offer named exactly "Azure plan" counts as
                // Azure whatever its id.
                return IsAzureOffer(this.OfferId) || this.DisplayName == "Azure plan";
            }
        }

        /// <summary>
        ///   Checks id a given id is for an azure offer.
        /// </summary>
        /// <param name="offerId"> Offer ID to be checked to be azure. </param>
        public static bool IsAzureOffer(string offerId) {
            // Prefix match ignoring case; a null offerId throws.
            return offerId.StartsWith(AzurePlanOfferIdPrefix, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the string version of current offer.
        /// </summary>
        public override string ToString() {
            return this.OfferIdOrigin + " " + this.DisplayNameExtra;
        }

        /// <summary>
        /// Matches on id segments, display name, summed prices within 0.0001, and the sorted
        /// prerequisite ids. Null DisplayName or Prices throws.
        /// </summary>
        public bool IsEqual(O365Offer otherOffer) {
            if (this.ProductId.Equals(otherOffer.ProductId, StringComparison.InvariantCultureIgnoreCase) &&
                this.SkuId.Equals(otherOffer.SkuId, StringComparison.InvariantCultureIgnoreCase) &&
                this.TermDuration.Equals(otherOffer.TermDuration, StringComparison.InvariantCultureIgnoreCase) &&
                this.BillingPlan.Equals(otherOffer.BillingPlan, StringComparison.InvariantCultureIgnoreCase) &&
                this.DisplayName.Equals(otherOffer.DisplayName, StringComparison.InvariantCultureIgnoreCase) &&
                Math.Abs(this.Prices.Sum(p => p.ErpPrice) - otherOffer.Prices.Sum(p => p.ErpPrice)) < 0.0001 &&
                Math.Abs(this.Prices.Sum(p => p.ListPrice) - otherOffer.Prices.Sum(p => p.ListPrice)) < 0.0001) {
                // Ids are joined without a separator, so ["ab","c"] and ["a","bc"] compare equal.
                return string.Join("", this.PrerequisiteOffersIds.OrderBy(id => id)).Equals(
                    string.Join("", otherOffer.PrerequisiteOffersIds.OrderBy(id => id)), StringComparison.InvariantCultureIgnoreCase);
            }

            return false;
        }

        /// <summary>Whether the offer can be bought now (not set from a price-list row).</summary>
        public bool IsAvailable { get; set; }

        // Office365LicensesController's name for an offer not marked unavailable for purchase.
        public bool ValidForPurchase => !IsNotAvailableForPurchase;
    }

    /// <summary>
    ///   Represents a price offer.
    /// </summary>
    public class O365OfferPrice {
        public int Id { get; set; }

        public string OfferId { get; set; }

        public string Currency { get; set; }

        public double ListPrice { get; set; }

        public double ErpPrice { get; set; }
    }
}
