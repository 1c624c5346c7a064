/*
 * Signs a user in through the Microsoft identity platform's authorization-code flow and returns
 * the account's user principal name. Challange stores a random state marker in the session and
 * redirects the browser to the authorize endpoint. On the callback, GerExternalLoginIdentity
 * rejects an error or a state that doesn't match the session, then exchanges the code for a token
 * by a form POST. GetUserPrincipalName then reads the user principal name from Microsoft Graph
 * with that token. Every member except GetLogOutUrl and Enabled reads HttpContext.Current, so
 * those calls must run inside a web request, with session state for the challenge and the identity
 * steps.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
    public class MicrosoftExternalLoginProvider : IExternalLoginProvider
    {
        /// <summary>
        /// Session key under which Challange stores the state marker, which
        /// GerExternalLoginIdentity later compares with the callback's state parameter.
        /// </summary>
        private const string MicrosoftexternalloginproviderStatemarker = "MicrosoftExternalLoginProvider_StateMarker";
        private const string Scope = "user.read";
        private const string Tenant = "common";
        /// <summary>
        /// Settings are read by the keys MsClientId, MsRedirectUrl and MsClientSecret. A null value
        /// makes Enabled false.
        /// </summary>
        private readonly UserSettings _externalLoginSettings;

        public MicrosoftExternalLoginProvider(UserSettings externalLoginSettings)
        {
            _externalLoginSettings = externalLoginSettings;
        }

        public void Challange(LoginPrompt? prompt)
        {
            var httpContext = HttpContext.Current;

            // Each challenge makes a fresh GUID and overwrites the one stored before it, so within
            // one session only the callback from the latest redirect passes the state check.
            var stateMarker = Guid.NewGuid().ToString();
            httpContext.Session[MicrosoftexternalloginproviderStatemarker] = stateMarker;
            
            string responseType = "code";
            string responseMode = "query";

            // The doubled braces survive interpolation as literal {0} to {7} placeholders, which
            // string.Format fills below. {7} is empty when no prompt is given and otherwise reads,
            // for example, &prompt=select_account.
            string url = $"https://login.microsoftonline.com/{{0}}/oauth2/v2.0/authorize?client_id={{1}}&response_type={{2}}&redirect_uri={{3}}&response_mode={{4}}&scope={{5}}&state={{6}}{{7}}";

            url = string.Format(url,
                Uri.EscapeDataString(Tenant),
                Uri.EscapeDataString(_externalLoginSettings["MsClientId"]),
                Uri.EscapeDataString(responseType),
                Uri.EscapeDataString(_externalLoginSettings["MsRedirectUrl"]),
                Uri.EscapeDataString(responseMode),
                Uri.EscapeDataString(Scope),
                Uri.EscapeDataString(stateMarker),
                prompt.HasValue ? "&prompt=" + this.PromptToStr(prompt.Value) : ""
                );
            // The flow resumes when the browser comes back to MsRedirectUrl carrying either code
            // and state or an error.
            httpContext.Response.Redirect(url);
        }

        private string PromptToStr(LoginPrompt prompt)
        {
            switch(prompt)
            {
                case LoginPrompt.Consent:
                    return "consent";
                case LoginPrompt.Login:
                    return "login";
                case LoginPrompt.None:
                    return "none";
                case LoginPrompt.SelectAccount:
                    return "select_account";
                default:
                    // Reached only for an integer cast to LoginPrompt that matches no member.
                    throw new IndexOutOfRangeException();
            }
        }

        public string GetLogOutUrl()
        {
            return $"https://login.microsoftonline.com/{Tenant}/oauth2/v2.0/logout";
        }

        /// <summary>
        /// Both flags read the error parameter of the current request, so they mean something only
        /// on the redirect back from the authorize endpoint.
        /// </summary>
        public bool IsInteractionRequired
        {
            get
            {
                var request = HttpContext.Current.Request;
                return request["error"] == "interaction_required";
            }
        }

        public bool IsConsentRequired
        {
            get
            {
                var request = HttpContext.Current.Request;
                return request["error"] == "consent_required";
            }
        }

        public string GerExternalLoginIdentity()
        {
            var httpContext = HttpContext.Current;

            var code = httpContext.Request["code"];
            var error = httpContext.Request["error"];
            var errorDesc = httpContext.Request["error_description"];
            
            var state = httpContext.Request["state"];

            // The provider's error is checked first, so an error callback that has no code or
            // state reports that error rather than a state mismatch.
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception($"MS login error - {error}: {errorDesc}");
            }
            // The state must equal what Challange stored in this session. A missing session value,
            // or a callback from a different session, fails here.
            if (string.IsNullOrEmpty(state) || (string)httpContext.Session[MicrosoftexternalloginproviderStatemarker] != state)
            {
                throw new Exception("State marker is not valid");
            }
            

            string grantType = "authorization_code";
            string query = $"https://login.microsoftonline.com/{Tenant}/oauth2/v2.0/token";
            // Each value is escaped so that a code or secret containing characters such as & or =
            // can't break the form-encoded body.
            string requestBody = string.Format(
                "client_id={0}&scope={1}&code={2}&redirect_uri={3}&grant_type={4}&client_secret={5}",
                Uri.EscapeDataString(_externalLoginSettings["MsClientId"]),
                Uri.EscapeDataString(Scope),
                Uri.EscapeDataString(code),
                Uri.EscapeDataString(_externalLoginSettings["MsRedirectUrl"]),
                Uri.EscapeDataString(grantType),
                Uri.EscapeDataString(_externalLoginSettings["MsClientSecret"])
                );

            byte[] bytes = Encoding.UTF8.GetBytes(requestBody);
            WebRequest req = WebRequest.Create(query);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = bytes.Length;

            // The body is written first, and GetResponse then sends the request and waits for the
            // JSON reply.
            req.GetRequestStream().Write(bytes, 0, bytes.Length);

            try
            {
                using (var response = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    var resp = JsonConvert.DeserializeObject<JToken>(response.ReadToEnd());
                    // token_type and access_token are formatted straight into the Authorization
                    // header, which gives for example "Bearer" followed by the token.
                    return GetUserPrincipalName(resp["token_type"], resp["access_token"]);
                }
            }
            catch(WebException ex)
            {
                // A non-success status arrives as a WebException. Its body is the token endpoint's
                // JSON error, and its error and error_description fields go into the thrown
                // message.
                using (var response = new StreamReader(ex.Response.GetResponseStream()))
                {
                    var resp = JsonConvert.DeserializeObject<JToken>(response.ReadToEnd());
                    throw new Exception($"Failed to get token - {resp["error"]}: {resp["error_description"]}");
                }
            }
        }

        /// <summary>
        /// Calls the Graph /me endpoint with the token and returns userPrincipalName. On failure,
        /// Graph's body holds a nested error object whose code and message go into the thrown
        /// message.
        /// </summary>
        private static string GetUserPrincipalName(JToken token_type, JToken access_token)
        {
            WebRequest req = WebRequest.Create("https://graph.microsoft.com/v1.0/me/");
            req.Headers.Add("Authorization", $"{token_type} {access_token}");

            try
            {
                using (var response = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    var resp = JsonConvert.DeserializeObject<JToken>(response.ReadToEnd());
                    return resp["userPrincipalName"].ToString();
                }
            }
            catch (WebException ex)
            {
                using (var response = new StreamReader(ex.Response.GetResponseStream()))
                {
                    var resp = JsonConvert.DeserializeObject<JToken>(response.ReadToEnd());
                    throw new Exception($"Failed to get UPN - {resp["error"]["code"]}: {resp["error"]["message"]}");
                }
            }
        }

        /// <summary>
        /// True only when settings exist and the redirect URL, client id and client secret are all
        /// non-empty.
        /// </summary>
        public bool Enabled => _externalLoginSettings != null &&
                !string.IsNullOrEmpty(_externalLoginSettings["MsRedirectUrl"]) &&
                !string.IsNullOrEmpty(_externalLoginSettings["MsClientId"]) &&
                !string.IsNullOrEmpty(_externalLoginSettings["MsClientSecret"]);
    }
}
