/*
 * Per-organization record for license mismatches: for each SKU it holds the count of stored
 * license rows, how many of them lack an offer, and an optional Microsoft-assigned count.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {
    /// <summary>
    /// Organization row for the license mismatch panel.
    /// </summary>
    public class LicenseMismatchOrganization {
        public int ItemId { get; set; }
        public string OrganizationName { get; set; }
        public LicenseMismatchSku[] Skus { get; set; }
    }

    public class LicenseMismatchSku {
        public System.Guid SkuId { get; set; }
        public string Name { get; set; }
        public int StoredRows { get; set; }
        public int StoredRowsWithoutOffer { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays distinct from a count of zero.
        /// </summary>
        public System.Int32? MicrosoftAssigned { get; set; }
    }
}
