/*
 * Signs a user in through the Microsoft identity platform using the authorization-code flow and
 * returns the user principal name from Microsoft Graph. Challange runs first: it stores a random
 * state value in the session and redirects the browser to the authorize endpoint.
 * GerExternalLoginIdentity runs on the callback request. It rejects error replies or a state that
 * does not match the session, exchanges the code for a token, and calls Graph's /me endpoint with
 * that token. Client id, redirect URL and secret come from the settings object, and Enabled
 * reports whether all three are present.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.CoreEnterpriseServer.Base.ExternalLogin
{
    public class MicrosoftExternalLoginProvider : IExternalLoginProvider
    {
        /// <summary>
        /// Session key under which the state value lives between the redirect and the callback.
        /// </summary>
        private const string MicrosoftexternalloginproviderStatemarker = "MicrosoftExternalLoginProvider_StateMarker"; 
        
        private readonly UserSettings _externalLoginSettings;
        private readonly IHttpContextAccessor _httpContextAccessor; 
        /// <summary>
        /// The user.read scope is what allows the returned token to read the signed-in user's
        /// profile from Graph.
        /// </summary>
        private const string Scope = "user.read";
        /// <summary>
        /// "common" lets the v2.0 endpoints accept both organizational and personal Microsoft
        /// accounts.
        /// </summary>
        private const string Tenant = "common";
        public MicrosoftExternalLoginProvider(UserSettings externalLoginSettings, IHttpContextAccessor httpContextAccessor)
        {
            _externalLoginSettings = externalLoginSettings;
            _httpContextAccessor = httpContextAccessor; 
        }
        /// <summary>
        /// Requires an active HttpContext with session enabled. The redirect only sets the
        /// response; the caller must not write its own response after this returns.
        /// </summary>
        public void Challange(LoginPrompt? prompt)
        {
            //challenge the authenitcation. 
            
            HttpContext httpContext = _httpContextAccessor.HttpContext; 
            //generate a state marker that is web app specific
            //it is checked when the authorization response comes back
            string state = System.Guid.NewGuid().ToString();
            // A new challenge overwrites any earlier state, so only the callback for the latest
            // challenge can pass the check.
            httpContext.Session.SetString(MicrosoftexternalloginproviderStatemarker, state);

            const string responseType = "code";
            // The "query" mode is requested, and the callback reads the code, error and state from
            // the query string, so both must agree for sign-in to succeed.
            const string responseMode = "query";

            // Each parameter is URL-escaped. The prompt parameter is added only when a value is
            // given; for example, SelectAccount appends "&prompt=select_account".
            string authorizationUri = $"https://login.microsoftonline.com/{Uri.EscapeDataString(Tenant)}/oauth2/v2.0/authorize?" +
                                      $"client_id={Uri.EscapeDataString(_externalLoginSettings["MsClientId"])}&" +
                                      $"response_type={Uri.EscapeDataString(responseType)}&" +
                                      $"redirect_uri={Uri.EscapeDataString(_externalLoginSettings["MsRedirectUrl"])}&" +
                                      $"response_mode={Uri.EscapeDataString(responseMode)}&" +
                                      $"scope={Uri.EscapeDataString(Scope)}&" +
                                      $"state={Uri.EscapeDataString(state)}" +
                                      $"{(prompt != null ? "&prompt=" + PromptToStr(prompt.Value) : "")}";

            httpContext.Response.Redirect(authorizationUri);
        }

        private string PromptToStr(LoginPrompt prompt)
        {
            switch (prompt)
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
                    // Any enum value not listed above is rejected rather than sent as an unknown
                    // prompt.
                    throw new IndexOutOfRangeException();
            }
        }

        
         public string GetLogOutUrl()
        {
            // Fixed logout endpoint for the common tenant, with no return address attached.
            return "https://login.microsoftonline.com/common/oauth2/v2.0/logout";
        }

        /// <summary>
        /// Reads the query string, so it is only valid on the callback request carrying the reply.
        /// </summary>
        public bool IsInteractionRequired =>
              _httpContextAccessor.HttpContext.Request.Query["error"]=="interaction_required"; 
        
              /// <summary>
              /// Companion check for the consent_required error, read the same way.
              /// </summary>
              public bool IsConsentRequired =>
              _httpContextAccessor.HttpContext.Request.Query["error"]=="consent_required"; 
        
        
        public string GerExternalLoginIdentity()
        {
            HttpContext httpContext = _httpContextAccessor.HttpContext;
            StringValues oAuthCode = httpContext.Request.Query["code"];
            StringValues error = httpContext.Request.Query["error"];
            StringValues errorDescription = httpContext.Request.Query["error_description"];
            StringValues state = httpContext.Request.Query["state"];

            // Error returned from authorization server            
            if (!string.IsNullOrEmpty(error))
            {
                // check if the MFA session has expired
                if (error.ToArray().Any(o => o.Contains("AADSTS50078")) ||
                    errorDescription.ToArray().Any(o => o.Contains("AADSTS50078")))
                {                    
                    throw new Exception("MFA is expired. Please do MFA.");
                }

                throw new Exception($"{error}: {errorDescription}");
            }

            // The session value must equal the state echoed back by the server. A callback with no
            // matching challenge in this session fails here.
            if (httpContext.Session.GetString(MicrosoftexternalloginproviderStatemarker) != state)
            {
                throw new Exception("State marker is not valid");
            }
            
            //we will now only do authorization code
            const string grantType = "authorization_code";
            
            // Form body for the token request. The code is exchanged together with the client
            // secret, and the redirect URL must match the one sent in Challange.
            string postData = $"client_id={Uri.EscapeDataString(_externalLoginSettings["MsClientId"])}&" +
                              $"scope={Uri.EscapeDataString(Scope)}&" +
                              $"code={Uri.EscapeDataString(oAuthCode)}&" +
                              $"redirect_uri={Uri.EscapeDataString(_externalLoginSettings["MsRedirectUrl"])}&" +
                              $"grant_type={Uri.EscapeDataString(grantType)}&" +
                              $"client_secret={Uri.EscapeDataString(_externalLoginSettings["MsClientSecret"])}";
            byte[] data = Encoding.UTF8.GetBytes(postData);

            var request = WebRequest.Create("https://login.microsoftonline.com/" + Tenant + "/oauth2/v2.0/token");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;
            request.GetRequestStream().Write(data, 0, data.Length);

            // Only the response is read inside the try. A WebException from the token endpoint is
            // turned into an "error: error_description" message taken from its JSON body.
            try
            {
                using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    JToken accessJToken = JsonConvert.DeserializeObject<JToken>(reader.ReadToEnd());
                    // token_type and access_token are passed on to build the Authorization header
                    // for the Graph call.
                    return GetUserPrincipalName(accessJToken["token_type"], accessJToken["access_token"]);
                }
                
            }
            catch (WebException webException)
            {
                using (StreamReader reader = new StreamReader(webException.Response.GetResponseStream()))
                {
                    JToken errorJToken = JsonConvert.DeserializeObject<JToken>(reader.ReadToEnd());
                    throw new Exception($"{errorJToken["error"]}: {errorJToken["error_description"]}");
                }
            }
        }
        
        private static string GetUserPrincipalName(JToken token_type, JToken access_token)
        {
            var request = WebRequest.Create("https://graph.microsoft.com/v1.0/me/");
            // Produces a header such as "Bearer <token>", using whatever token type the server
            // returned.
            request.Headers.Add("Authorization", $"{token_type} {access_token}");

            try
            {
                using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    JToken accessJToken = JsonConvert.DeserializeObject<JToken>(reader.ReadToEnd());
                    return accessJToken["userPrincipalName"].ToString();
                }

            }
            catch (WebException webException)
            {
                using (StreamReader reader = new StreamReader(webException.Response.GetResponseStream()))
                {
                    JToken errorJToken = JsonConvert.DeserializeObject<JToken>(reader.ReadToEnd());
                    // Graph nests its error as an object holding code and message, unlike the flat
                    // error fields of the token endpoint.
                    throw new Exception($"{errorJToken["error"]["code"]}: {errorJToken["error"]["message"]}");
                }
            }
        }

        /// <summary>
        /// True only when settings exist and the redirect URL, client id and client secret are all
        /// non-empty.
        /// </summary>
        public bool Enabled =>
            _externalLoginSettings != null &&
            !string.IsNullOrEmpty(_externalLoginSettings["MsRedirectUrl"]) &&
            !string.IsNullOrEmpty(_externalLoginSettings["MsClientId"]) &&
            !string.IsNullOrEmpty(_externalLoginSettings["MsClientSecret"]);
       
     
    }
}
