/*
 * Models a new commerce product offer as settable properties plus two constructors. The default
 * constructor starts Prices as an empty array, and the copying constructor takes every property
 * from another offer.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    /// <summary>
    /// Represents a simple domain model version of an Office 365 new commerce product information.
    /// </summary>
    public class NewCommerceOffer {

        /// <summary>
        /// Starting with an empty array means code reading Prices on a fresh offer finds zero
        /// entries rather than null.
        /// </summary>
        public NewCommerceOffer() {
            this.Prices = new NewCommercePrice[]{};
        }

        /// <summary>
        /// Copies each property by plain assignment, so the new offer shares the same Prices array
        /// as other, and changing an element through one offer shows through the other. Passing
        /// null throws NullReferenceException at the first read.
        /// </summary>
        public NewCommerceOffer(NewCommerceOffer other) {
            this.Description = other.Description;
            this.AllowedCountries = other.AllowedCountries;
            this.IsTrial = other.IsTrial;
            this.MaxLicenses = other.MaxLicenses;
            this.MinLicenses = other.MinLicenses;
            this.OfferId = other.OfferId;
            this.ProductId = other.ProductId;
            this.ProductTitle = other.ProductTitle;
            this.ProvisioningId = other.ProvisioningId;
            this.ProvisioningString = other.ProvisioningString;
            this.SkuId = other.SkuId;
            this.SkuTitle = other.SkuTitle;
            this.AssetOwnershipLimit = other.AssetOwnershipLimit;
            this.ProductSkuConversion = other.ProductSkuConversion;
            this.AssetOwnershipLimitType = other.AssetOwnershipLimitType;
            this.ProductCatalogItemId = other.ProductCatalogItemId;
            this.ProductSkuPreRequisites = other.ProductSkuPreRequisites;
            // Prices is the only array property, and only its reference is copied, not its
            // elements.
            this.Prices = other.Prices;
        }

        public string ProductTitle { get; set; }
        public string ProductId { get; set; }
        public string SkuId { get; set; }
        public string SkuTitle { get; set; }
        public string ProvisioningId { get; set; }
        public string ProvisioningString { get; set; }
        public NewCommercePrice[] Prices { get; set; }
        public int MinLicenses { get; set; }
        public int MaxLicenses { get; set; }
        public int AssetOwnershipLimit { get; set; }
        public string AssetOwnershipLimitType { get; set; }
        public string ProductSkuPreRequisites { get; set; }
        public string ProductSkuConversion { get; set; }
        public string Description { get; set; }
        public string AllowedCountries { get; set; }
        public string ProductCatalogItemId { get; set; }
        public string OfferId { get; set; }
        public bool IsTrial { get; set; }
    }
}
