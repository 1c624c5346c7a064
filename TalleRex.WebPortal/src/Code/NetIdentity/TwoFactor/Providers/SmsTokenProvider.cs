/*
 * SMS second factor, working like the email provider except for delivery: GenerateAsync draws a
 * random six-digit code and stores it on the enterprise server with the user name, password and
 * client IP, NotifyAsync asks the server to text it, and ValidateAsync lets the server judge a
 * submitted code. Each call casts the manager to UserManagerCynedex and sends its CurrentPassword,
 * which must already be set, and reads the caller's IP from HttpContext.Current, so it needs a
 * live request. SettingErrors checks that all three Twilio settings are present.
 */
using Microsoft.AspNet.Identity;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;

namespace TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers
{
    public class SmsTokenProvider : ICynedexTokenProvider
    {
        /// <summary>
        /// One configured proxy per provider instance, shared by generate, validate and notify.
        /// </summary>
        private readonly esAuthentication _authService;

        public string ProviderName => "SmsCode";

        public string RequiredField => "Mobile Phone";

        public SmsTokenProvider()
        {
            _authService = new esAuthentication();
            PortalUtils.ConfigureEnterpriseServerProxy(_authService, false);
        }

        public Task<string> GenerateAsync(string purpose, UserManager<UserInfo, int> manager, UserInfo user)
        {
            byte[] randomBytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(randomBytes);
            // The uint modulo 899999 lies in 0..899998, and adding 100000 keeps the code between
            // 100000 and 999998; e.g. 4000000 % 899999 = 400004, giving 500004.
            string token = (100000 + BitConverter.ToUInt32(randomBytes, 0) % 899999).ToString();

            _authService.SetTwoFactorToken(user.UserName, ((UserManagerCynedex)manager).CurrentPassword,
                                           HttpContext.Current.Request.UserHostAddress, token);
            return Task.FromResult(token);
        }

        public Task<bool> ValidateAsync(string purpose, string token, UserManager<UserInfo, int> manager, UserInfo user)
        {
            return Task.FromResult(_authService.ValidTwoFactorToken(user.UserName, ((UserManagerCynedex)manager).CurrentPassword,
                                                                    HttpContext.Current.Request.UserHostAddress, token));
        }

        public Task NotifyAsync(string token, UserManager<UserInfo, int> manager, UserInfo user)
        {
            // Passes the token before the IP address, the reverse of the order SetTwoFactorToken
            // and ValidTwoFactorToken take.
            _authService.SendPeerTwoFactorCodeSms(user.UserName, ((UserManagerCynedex)manager).CurrentPassword,
                                                  token, HttpContext.Current.Request.UserHostAddress);
            return Task.FromResult(true);
        }

        public Task<bool> IsValidProviderForUserAsync(UserManager<UserInfo, int> manager, UserInfo user)
        {
            // Needs the chosen provider to be this one and a SecondaryPhone to send to.
            return Task.FromResult(user.TwoFactorProvider == ProviderName && !string.IsNullOrEmpty(user.SecondaryPhone));
        }

        public string SettingErrors
        {
            get
            {
                // A new proxy is created and configured on every read of this property.
                var systemService = new esSystem();
                PortalUtils.ConfigureEnterpriseServerProxy(systemService, true);

                SystemSettings settings = systemService.GetSystemSettings("TwilioSettings");
                string accountSID = settings.GetValueOrDefault<string>("TwilioAccountSid", String.Empty);
                string authToken = settings.GetValueOrDefault<string>("TwilioAuthToken", String.Empty);
                string phoneFrom = settings.GetValueOrDefault<string>("TwilioPhoneFrom", String.Empty);

                // Any one missing value of account SID, auth token or sender number is enough to
                // report the settings key; null means SMS can be used.
                if (string.IsNullOrEmpty(accountSID) || string.IsNullOrEmpty(authToken) || string.IsNullOrEmpty(phoneFrom))
                    return "SetSmsSettings";

                return null;
            }
        }
    }
}
