using System.Net;

namespace TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha
{
    /// <summary>
    /// The reCAPTCHA widget of a sign-in page for a site's public key: the service's script and the box it fills,
    /// whose answer comes back with the form as "g-recaptcha-response" (what RecaptchaVerification checks).
    /// </summary>
    public class RecaptchaHtml
    {
        public const string ScriptUrl = "https://www.google.com/recaptcha/api.js";

        private readonly string _publicKey;

        public RecaptchaHtml(string publicKey)
        {
            _publicKey = publicKey;
        }

        public RecaptchaDataSize Size { get; set; }

        public RecaptchaDataType Type { get; set; }

        public override string ToString()
        {
            return "<script src=\"" + ScriptUrl + "\" async defer></script>"
                + "<div class=\"g-recaptcha\" data-sitekey=\"" + WebUtility.HtmlEncode(_publicKey ?? "") + "\""
                + " data-size=\"" + Size.ToString().ToLowerInvariant() + "\" data-type=\"" + Type.ToString().ToLowerInvariant() + "\"></div>";
        }
    }
}
