using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha
{
    /// <summary>
    /// Checks one reCAPTCHA answer against the verification service with the site's private key;
    /// FailureDetails tells why the last check failed.
    /// </summary>
    public class RecaptchaVerification
    {
        public const string VerifyUrl = "https://www.google.com/recaptcha/api/siteverify";

        private readonly string _privateKey;
        private readonly bool _throwOnError;
        private readonly string _remoteIp;
        private readonly string _response;

        public RecaptchaVerification(string privateKey, bool throwOnError, string remoteIp, string response)
        {
            _privateKey = privateKey;
            _throwOnError = throwOnError;
            _remoteIp = remoteIp;
            _response = response;
        }

        public string FailureDetails { get; private set; }

        public RecaptchaVerificationResult VerifyRecpatchaResponse()
        {
            FailureDetails = null;
            if (string.IsNullOrEmpty(_privateKey))
                return RecaptchaVerificationResult.NullOrEmptyPrivateKey;
            if (string.IsNullOrEmpty(_response))
                return RecaptchaVerificationResult.NullOrEmptyCaptchaSolution;

            try
            {
                var values = new NameValueCollection { { "secret", _privateKey }, { "response", _response } };
                if (!string.IsNullOrEmpty(_remoteIp))
                    values.Add("remoteip", _remoteIp);

                string json;
                using (var client = new WebClient())
                    json = Encoding.UTF8.GetString(client.UploadValues(VerifyUrl, values));

                var answer = JObject.Parse(json);
                if (answer.Value<bool?>("success") == true)
                    return RecaptchaVerificationResult.Success;

                var codes = (answer["error-codes"] as JArray)?.Select(c => (string)c).ToArray() ?? new string[0];
                FailureDetails = string.Join(", ", codes);
                if (codes.Contains("invalid-input-secret"))
                    return RecaptchaVerificationResult.InvalidPrivateKey;
                if (codes.Contains("missing-input-response"))
                    return RecaptchaVerificationResult.NullOrEmptyCaptchaSolution;
                return RecaptchaVerificationResult.IncorrectCaptchaSolution;
            }
            catch (Exception ex) when (!_throwOnError)
            {
                FailureDetails = ex.Message;
                return RecaptchaVerificationResult.UnknownError;
            }
        }

#if NETFRAMEWORK
        /// <summary>The portal's form: the answer and the client address of the current request.</summary>
        public RecaptchaVerification(string privateKey)
            : this(privateKey, false, global::System.Web.HttpContext.Current?.Request.UserHostAddress,
                global::System.Web.HttpContext.Current?.Request.Form["g-recaptcha-response"])
        {
        }
#endif
    }
}
