namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// Backed by a byte and numbered from 1, so a default zero byte does not map to any named
    /// status.
    /// </summary>
    public enum AzureAppConsentApprovalStatus : byte
    {
        Pending  = 1,
        Approved = 2,
        Declined = 3,
        Expired  = 4,
        // AzureAppConsentApprovalController's names: a denial is the declined state; an app gone from the tenant closes its request.
        Denied = Declined,
        NoLongerPresent = 5,
        // AzureApplicationsController.Search's names (as AzureAppConsentApprovalRequestStatus); a request needing no approval has no value above.
        New = Pending, Rejected = Declined, NoApprovalRequired = 6,
    }
}
