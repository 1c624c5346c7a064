namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// Numbered from 1, and Administrator, Reseller and User share their numbers with
    /// SystemPeerRole's Admin, Reseller and Customer.
    /// </summary>
    public enum UserRole
    {
        Administrator = 1,
        Reseller = 2,
        User = 3,
        ResellerCSR = 4,
        PlatformCSR = 5,
        ResellerHelpdesk = 6,
        PlatformHelpdesk = 7,
        // The role TalleRex.Portal.Modules CertificatesViewGrid counts among the documentation managers.
        Maintainer = 8
    }
}
