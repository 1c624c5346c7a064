/*
 * Filters for the application catalog list, each base filter a distinct value from None (0) to
 * UnverifiedPublisher (28). The trailing names are aliases that reuse those numbers, so one stored
 * or parsed value matches several names. Where several names share a value, Enum.ToString may
 * print any of them, so compare values rather than names.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum AzureAppCatalogFilter
    {
        /// <summary>
        /// None is 0, the enum default.
        /// </summary>
        None                  = 0,
        Approved              = 1,
        Review                = 2,
        Blocked               = 3,
        NewlyDiscovered       = 4,
        ConsentPending        = 5,
        ConsentApproved       = 6,
        ConsentDeclined       = 7,
        ConsentExpired        = 8,
        RiskNone              = 9,
        RiskLow               = 10,
        RiskMedium            = 11,
        RiskHigh              = 12,
        RiskCritical          = 13,
        Orphaned              = 14,
        InsecureRedirect      = 15,
        LongLivedSecret       = 16,
        ImplicitGrant         = 17,
        PublicClient          = 18,
        ConsentRiskHigh       = 19,
        ConsentRiskMedium     = 20,
        ConsentRiskLow        = 21,
        OrgWideConsent        = 22,
        ThirdPartyConsented   = 23,
        DormantHighRisk       = 24,
        Stale                 = 25,
        NeverSignedIn         = 26,
        VerifiedPublisher     = 27,
        UnverifiedPublisher   = 28,
        // AzureApplicationsController.Search's names of the same filters (same values); Connected (an active tenant
        // link) and Uncategorized (a request needing no approval) have no counterpart above.
        All = None, NewlyAdded = NewlyDiscovered, PendingApproval = ConsentPending, Denied = ConsentDeclined,
        AdminConsentPending = Review, Disconnected = Blocked, RiskUnknown = RiskNone, FallbackPublicClient = PublicClient,
        /// <summary>
        /// Worked values: OverRiskConsented is 19, HighRiskConsented 20, AnyPermissionConsented 21.
        /// </summary>
        OverRiskConsented = ConsentRiskHigh, HighRiskConsented = ConsentRiskMedium, AnyPermissionConsented = ConsentRiskLow,
        HasTenantWideGrant = OrgWideConsent, ThirdPartyAdminConsented = ThirdPartyConsented,
        DormantWithPrivileges = DormantHighRisk, DormantAny = Stale, MultiTenantNonVerified = UnverifiedPublisher,
        /// <summary>
        /// Connected and Uncategorized take new values after UnverifiedPublisher (28), so no
        /// earlier name matches them.
        /// </summary>
        Connected = 29, Uncategorized = 30
    }
}
