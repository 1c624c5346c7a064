/*
 * Authenticator-app second factor: nothing is generated or sent here, because the user's app
 * produces codes, and ValidateAsync checks them as time-based one-time passwords against a secret
 * derived from the user's Created timestamp. GetTokenQrLink builds the otpauth URI from the same
 * secret, so enrolment and checking agree.
 */
using Microsoft.AspNet.Identity;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using System.Text;
using System.Threading.Tasks;
using TwoFactor;

namespace TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers
{
    public class GoogleAuthenticatorTokenProvider : ICynedexTokenProvider
    {
        public string ProviderName => "GoogleCode";

        public string RequiredField => "";

        public Task<string> GenerateAsync(string purpose, UserManager<UserInfo, int> manager, UserInfo user)
        {
            // Null, because the code comes from the user's app; NotifyAsync likewise has nothing
            // to deliver.
            return Task.FromResult<string>(null);
        }

        public Task<bool> ValidateAsync(string purpose, string token, UserManager<UserInfo, int> manager, UserInfo user)
        {
            return Task.FromResult(TimeBasedOneTimePassword.IsValid(GetSecret(user), token, 1));
        }

        public Task NotifyAsync(string token, UserManager<UserInfo, int> manager, UserInfo user)
        {
            return Task.FromResult(true);
        }

        public Task<bool> IsValidProviderForUserAsync(UserManager<UserInfo, int> manager, UserInfo user)
        {
            return Task.FromResult(user.TwoFactorProvider == ProviderName);
        }

        public string SettingErrors => null;

        public static string GetTokenQrLink(UserInfo user)
        {
            // The secret's ASCII bytes are Base32-encoded, as otpauth URIs expect; this and
            // ValidateAsync must use the same GetSecret or codes stop matching.
            byte[] secretArray = Encoding.ASCII.GetBytes(GetSecret(user));
            var enc = new Base32Encoder();
            string base32Secret = enc.Encode(secretArray);
            return "otpauth://totp/" + user.Username + "?secret=" + base32Secret + "&issuer=" + Portal.PortalUtils.GetTwoFactorAuthenticationName();
        }

        private static string GetSecret(UserInfo user)
        {
            // Changing this format changes every user's secret and breaks apps that were already
            // enrolled.
            return user.Created.ToString("yyyy;dd:MM");
        }
    }
}
