namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    /// <summary>
    /// Every link kind has an explicit number from 0 to 7, so stored links keep their meaning even
    /// if members are reordered. PasswordView is 0 and is therefore the default.
    /// </summary>
    public enum PublicLinkType
    {
        PasswordView = 0,
        DomainAccess = 1,
        BookMeeting = 2,
        CloudAgreement = 3,
        PeerPasswordChange = 4,
        ConsentApproval = 5,
        EDiscoveryDownload = 6,
        DiagnosticBundleDownload = 7,
        // The name AzureAppConsentApprovalController gives the consent-approval link.
        ConsentApprovalLink = ConsentApproval,
        // The name SystemController gives the passwords-list link.
        Password = PasswordView
    }
}
