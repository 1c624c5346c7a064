/*
 * Counts failed sign-in attempts per login name and per client IP in the memory cache and decides
 * when a reCAPTCHA challenge is required. Each instance covers one request's login and IP. The
 * settings are loaded lazily on first use and then kept for the life of the instance.
 * AddFailedAttempt increases both counters, ResetAttempts clears them, and ValidateRecaptcha
 * verifies a response only when a challenge is required or one was sent. The counters live in the
 * shared cache, so they persist across instances built for the same login or IP.
 */
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.System;
using System;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    public class RecaptchaManager
    {
        private readonly string _login;
        private readonly string _ip;
        private readonly IMemoryCache _cache;
        private readonly Lazy<RecaptchaSettings> _settings;

        public RecaptchaManager(
            string? login,
            string ip,
            IMemoryCache cache,
            ISystemController systemController)
        {
            _login = login;
            _ip = ip;
            _cache = cache;
            _settings = new Lazy<RecaptchaSettings>(() => systemController.GetRecaptchaSettings());
        }

        /// <summary>
        /// With no login, only the IP counter is used and nothing is stored under the login key.
        /// </summary>
        private bool ValidateLogin => !string.IsNullOrEmpty(_login);
        private string LoginCacheKey => "RecaptchaManager_login_" + _login;
        private string IpCacheKey => "RecaptchaManager_ip_" + _ip;

        private int LoginAttempts
        {
            get
            {
                // The -1 makes the increment in AddFailedAttempt produce 0, so an empty login
                // never pushes the check over the threshold.
                if (!ValidateLogin) return -1;
                // Get<int> yields 0 when the key is absent or has expired.
                return _cache.Get<int>(LoginCacheKey);
            }
        }

        private int IpAttempts
        {
            get => _cache.Get<int>(IpCacheKey);
        }

        public void ResetAttempts()
        {
            if (!_settings.Value.Enable) return;

            if (ValidateLogin)
                _cache.Remove(LoginCacheKey);

            _cache.Remove(IpCacheKey);
        }

        public bool AddFailedAttempt()
        {
            var settings = _settings.Value;
            if (!settings.Enable) return false;

            var loginAttempts = LoginAttempts;
            var ipAttempts = IpAttempts;

            loginAttempts++;
            ipAttempts++;

            if (ValidateLogin)
                _cache.Set(LoginCacheKey, loginAttempts, TimeSpan.FromMinutes(settings.RememberMinutes));

            _cache.Set(IpCacheKey, ipAttempts, TimeSpan.FromMinutes(settings.RememberMinutes));

            return IsRequired(loginAttempts, ipAttempts);
        }

        private bool IsRequired(int loginAttempts, int ipAttempts)
        {
            var settings = _settings.Value;

            if (!settings.Enable) return false;

            // The comparison is strictly greater than. With AttempsCount 3, the fourth failure
            // from the same login or IP requires a challenge.
            return loginAttempts > settings.AttempsCount ||
                   ipAttempts > settings.AttempsCount;
        }

        public bool IsRequired() => IsRequired(LoginAttempts, IpAttempts);

        public string? RejectionReason { get; private set; }

        public bool ValidateRecaptcha(string? recaptcha)
        {
            RejectionReason = null;
            var settings = _settings.Value;

            if (!settings.Enable)
                return true;

            // A response that arrives when no challenge is required is still sent for verification
            // below, and can be rejected.
            if (!IsRequired() && string.IsNullOrEmpty(recaptcha))
                return true;

            if (string.IsNullOrEmpty(recaptcha))
            {
                RejectionReason = "Required but not provided";
                return false;
            }

            var recaptchaVerification = new RecaptchaVerification(
                settings.PrivateKey,
                false,
                _ip,
                recaptcha
            );

            var result = recaptchaVerification.VerifyRecpatchaResponse();
            if (result == RecaptchaVerificationResult.Success)
                return true;

            // RejectionReason is cleared at the start of every call, so it reflects only the
            // latest validation.
            RejectionReason = $"{result}: {recaptchaVerification.FailureDetails}";
            return false;
        }
    }
}
