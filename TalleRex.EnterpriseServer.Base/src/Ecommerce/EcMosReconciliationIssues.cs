namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    // String-code constants for the structured issues populated by every
    // reconciliation analyzer (Project / Plan / Usage / Package).
    //
    // Codes are stable — callers persist them in their own deferred-decision
    // rows and rely on them in conditional UI. Adding a new issue type means
    // adding one constant here; renaming an existing one is a breaking change.
    //
    // Per-issue detail goes on the issue's `Data` dictionary (e.g.
    // { [ReconciliationIssueDataKeys.IntervalUnits] = ["Year","Month"] }).
    public static class EcMosReconciliationIssues
    {
        // MOS-specific: gateway product functions as the direct-to-customer
        // gateway. Define-scope issue — attribute lives on the product,
        // resolution is operator-side.
        public const string NoEcommerceProduct = "NoEcommerceProduct";

        // Plan-vs-vendor cardinality / cadence issues — shared across Plan
        // and Usage analyzers; whichever region the offer list is relevant
        // to drives the applicability axis.
        public const string NoIntervalEnabled             = "NoIntervalEnabled";
        /// <summary>
        /// Raised when more than one interval is enabled where the analyzer expects only one.
        /// </summary>
        public const string MultipleIntervalsEnabled      = "MultipleIntervalsEnabled";
        /// <summary>
        /// One interval is enabled, but not the expected one.
        /// </summary>
        public const string WrongIntervalEnabled          = "WrongIntervalEnabled";
        /// <summary>
        /// The offers in one list use different billing cadences.
        /// </summary>
        public const string OffersDisagreeOnCadence       = "OffersDisagreeOnCadence";

        // Price drift between templates_product_price (the YAML's local cache)
        // and the live vendor /offer/price endpoint. Detail (variant, delta,
        // ratio, absolute) lives on the issue's Data dictionary.
        public const string PriceMatchesDifferentVariant  = "PriceMatchesDifferentVariant";

        // Absolute price management policy: per (product × interval-unit),
        // the resolved MOS price must stay within [Cost, MSRP]. Data dictionary
        // carries observed/cost/msrp + Direction ("BelowCost" | "AboveMsrp").
        public const string BelowCost                     = "BelowCost";
        /// <summary>
        /// Pair of BelowCost: the price is above MSRP. The Direction value in Data tells the two
        /// apart.
        /// </summary>
        public const string AboveMsrp                     = "AboveMsrp";

        // Free pricing is ambiguous — builder defaults both Our_Cost and MOS
        // MRC to 0, so $0 + $0 means "forgot to set a price", not an
        // intentional free offering. Helping this axis is the operator's job.
        public const string ZeroPriceWithCost             = "ZeroPriceWithCost";

        // "Move cost to 0": provider Cost is non-zero for a package contract
        // MRC offer (active labor/platform chain) but the sku's stored
        // templates_product_price Our_Cost is 0 and per-product at-cost siblings
        // still carry caches > 0 — the builder's authorized move hasn't been
        // re-run since UM/contract-component editing became usable. The
        // bidirectional ZeroPriceWithCost covers the opposite direction (cache=0
        // MRCs vs priced siblings). Package analyzer Step 8.
        // Data: { ChildSkus: [...], PerProductSum: <bd>, AmendmentSum: <bd> }.
        public const string StoredCostMismatch            = "StoredCostMismatch";

        // Vendor returned no resolvable price (404/empty) for an offer the
        // plan YAML still enables. Surface in discrepancies rather than
        // silently skipping the axis.
        public const string OfferPriceUnavailable         = "OfferPriceUnavailable";
    }
}
