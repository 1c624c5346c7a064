/*
 * Holds an Identity and a RedirectUrl; the redirect handler redirects again when RedirectUrl is
 * non-empty.
 */
namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
public class ExternalLoginResponse : IExternalLoginResponse
    {
        public string Identity { get; set; }

        public string RedirectUrl { get; set; }
    }
}
