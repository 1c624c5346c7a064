namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// Also a byte, but Approved is 0, so an uninitialised value reads as Approved.
    /// </summary>
    public enum AzureAppLinkStatus : byte
    {
        Approved = 0,
        Review   = 1,
        Blocked  = 2,
        // AzureApplicationsController's names (as AzureApplicationStatus/AzureAppTenantLinkStatus): a link needing admin
        // consent is stored as 1 (its part 2 writes RequiresAdminConsent ? 1 : 0), a denied one as 2.
        ForReview = Review, Active = Approved, AdminConsentRequired = Review, PendingCustomerRequest = Review, Disconnected = Blocked,
    }
}
