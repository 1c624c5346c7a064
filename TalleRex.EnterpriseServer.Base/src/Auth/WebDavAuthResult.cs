using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Auth
{
    /// <summary>
    /// The outcome of a WebDAV sign-in: the account on success, the two-factor providers when a code is needed.
    /// </summary>
    public class WebDavAuthResult : AuthResultBase<WebDavAuthResultCode>
    {
        public string UserName { get; set; }

        public string Email { get; set; }

        public int AccountId { get; set; }

        public int OrgItemId { get; set; }

        public string DisplayName { get; set; }

        public string OrganizationId { get; set; }

        public TwoFactorProvider[] TwoFactorProviders { get; set; }

        public TwoFactorProvider CurrentTwoFactorProvider { get; set; }
    }
}
