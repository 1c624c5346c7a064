/*
 * Data shapes for comparing an organization's stored license rows with Microsoft's figures per
 * SKU, for paging through stored license rows one seat at a time, and for a light offer summary.
 * The classes hold settable properties only; nothing here computes Difference or fills the rows.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {
    public class OrganizationLicenseReconciliation {
        public int ItemId { get; set; }
        public bool MicrosoftDataAvailable { get; set; }
        public string Message { get; set; }
        public OrganizationLicenseReconciliationRow[] Rows { get; set; }
    }

    public class OrganizationLicenseReconciliationRow {
        public System.Guid SkuId { get; set; }
        public string SkuPartNumber { get; set; }
        /// <summary>
        /// MicrosoftPrepaid, MicrosoftAssigned and Difference are nullable while the stored counts
        /// are plain ints, so an absent Microsoft value can be held without being recorded as zero.
        /// </summary>
        public System.Int32? MicrosoftPrepaid { get; set; }
        public System.Int32? MicrosoftAssigned { get; set; }
        public System.Int32 StoredRows { get; set; }
        public System.Int32 StoredRowsWithoutOffer { get; set; }
        public string OfferId { get; set; }
        public string OfferName { get; set; }
        public string[] Tags { get; set; }
        public System.Int32? Difference { get; set; }
        public string Note { get; set; }
    }

    /// <summary>Row from GetOrganizationLicensePaged (one row per license / seat).</summary>
    public class OrganizationLicenseRow {
        /// <summary>
        /// SkuId below is a GUID, the same type as SkuId in the reconciliation rows, so rows from
        /// the two shapes can be matched on it directly.
        /// </summary>
        public System.Int32 LicenseId { get; set; }
        public System.Int32 AccountId { get; set; }
        public string UserPrincipalName { get; set; }
        public string DisplayName { get; set; }
        public System.Guid SkuId { get; set; }
        public string OfferId { get; set; }
        public string Name { get; set; }
        public bool IsExternal { get; set; }
        /// <summary>
        /// HasOffer is stored apart from OfferId, and nothing here keeps the two in step.
        /// </summary>
        public bool HasOffer { get; set; }
    }

    /// <summary>
    /// Page of license rows from GetOrganizationLicensePaged (opaque cursor or TotalCount when NextCursor is null).
    /// </summary>
    public class OrganizationLicenseRowsPaged {
        public System.Int32 TotalCount { get; set; }
        public OrganizationLicenseRow[] Rows { get; set; }
        /// <summary>
        /// When non-empty, pass into the next GetOrganizationLicensePaged cursor. null on the last page (use TotalCount).
        /// </summary>
        public string NextCursor { get; set; }
    }

    /// <summary>
    /// Cut-down offer record with string tags and flags; ProductSkuId is a stored value here, not
    /// derived from OfferUrl as it is in O365Offer.
    /// </summary>
    public class O365OfferLite {
        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        public string ProductSkuId { get; set; }
        public string[] Tags { get; set; }
        public bool IsAddOn { get; set; }
        public bool ForSale { get; set; }
        public bool IsExternal { get; set; }
        public bool BoundToAddon { get; set; }
    }
}
