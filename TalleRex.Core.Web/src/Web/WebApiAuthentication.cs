/*
 * Web API filter that authenticates and then authorizes requests using the shared Security rules.
 * Authentication first enforces Security.CheckSSL, then accepts only Basic credentials, checked
 * through Security.Authenticate and read back from Thread.CurrentPrincipal. Public services
 * tolerate missing or bad credentials and run anonymously. Other services get a 401
 * AuthenticationFailureResult, to which the challenge step adds a Basic WWW-Authenticate header.
 * The authorization step answers 403 for controllers that Security.Authorize refuses.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace TalleRex.Core.Web
{
    public class WebApiAuthentication : Security, IAuthenticationFilter, IAuthorizationFilter
    {
        public WebApiAuthentication()
            : base()
        {
        }

        private Type ServiceType( HttpAuthenticationContext context )
        {
          var controller = context.ActionContext.ControllerContext.Controller;
          return controller.GetType();
        }
        
        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            HttpRequestMessage request = context.Request;
            AuthenticationHeaderValue authorization = request.Headers.Authorization;
            var service = context.ActionContext.ControllerContext.Controller.GetType();
            // The SSL check comes before the public check, so even public services are refused
            // when CheckSSL returns false.
            if ( !Security.CheckSSL(request.RequestUri, service) ) {
              context.ErrorResult = new AuthenticationFailureResult("This service requires SSL.", request);
              return;
            }
            var isPublic = Security.IsPublic(service);
            if (authorization == null)
            {
                // No authentication was attempted (for this authentication method).
                // if the service is public, we don't need the credentials anyway, if it's not public, we don't accept
                // requests without credentials 
                if ( !isPublic ) {
                  context.ErrorResult = new AuthenticationFailureResult("This service requires authentication.", request);
                }
                return;
            }

            // The scheme test is exact and case-sensitive; a header starting with "basic" in lower
            // case counts as another scheme.
            if (authorization.Scheme != "Basic")
            {
                // No authentication was attempted (for this authentication method).
                // if the service is public, we don't need the credentials anyway
                if ( !isPublic ) {
                  context.ErrorResult = new AuthenticationFailureResult("This service requires authentication.", request);
                }
                return;
            }

            if (String.IsNullOrEmpty(authorization.Parameter))
            {
                // Authentication was attempted but failed. Set ErrorResult to indicate an error.
                if ( !isPublic ) {
                  context.ErrorResult = new AuthenticationFailureResult("Missing credentials", request);
                }
                return;
            }

            String userName, password;
            // When ExtractUserNameAndPassword returns false, a public service proceeds anonymously
            // and any other service gets "Invalid credentials".
            if (!ExtractUserNameAndPassword(authorization.Parameter, out userName, out password))
            {
                // Authentication was attempted but failed. Set ErrorResult to indicate an error.
                if ( !isPublic ) {
                  context.ErrorResult = new AuthenticationFailureResult("Invalid credentials", request);
                }
                return;
            }

            IPrincipal principal = await AuthenticateAsync(context.ActionContext.ControllerContext.Controller, userName, password, cancellationToken);

            // On a public service a failed login leaves Principal unset and sets no error, so the
            // action runs anonymously.
            if (principal == null)
            {
                // Authentication was attempted but failed. Set ErrorResult to indicate an error.
                if ( !isPublic ) {
                  context.ErrorResult = new AuthenticationFailureResult("Invalid username or password", request);
                }
            }

            // Authentication was attempted and succeeded. Set Principal to the authenticated user.
            else {
              context.Principal = principal;
            }
        }

        protected virtual async Task<IPrincipal> AuthenticateAsync(IHttpController controller, string userName, string password, CancellationToken cancellationToken)
        {
          // The result is read from Thread.CurrentPrincipal rather than from a return value, so
          // this relies on Authenticate setting the thread principal; an unauthenticated principal
          // yields null.
          Security.Authenticate(userName, password);
          var cp = Thread.CurrentPrincipal;
          if ( cp.Identity.IsAuthenticated )
            return cp;
          return null;
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            Challenge(context);
            return Task.FromResult(0);
        }

        private void Challenge(HttpAuthenticationChallengeContext context)
        {
            string parameter;

            // With Realm "Admin" the header becomes Basic realm="Admin"; an empty realm sends a
            // bare Basic challenge.
            if (String.IsNullOrEmpty(Security.Realm))
            {
                parameter = null;
            }
            else
            {
                parameter = "realm=\"" + Security.Realm + "\"";
            }

            context.ChallengeWith("Basic", parameter);
        }

        Task<HttpResponseMessage> IAuthorizationFilter.ExecuteAuthorizationFilterAsync(
            HttpActionContext actionContext,
            CancellationToken cancellationToken,
            Func<Task<HttpResponseMessage>> continuation)
        {
            // Runs after authentication; a refusal short-circuits with 403 and never calls
            // continuation, and because the status is not 401 no Basic challenge is added.
            if ( !Authorize(actionContext.ControllerContext.Controller.GetType()) ) {
                var request = actionContext.Request;
                var rsp = request.CreateResponse(System.Net.HttpStatusCode.Forbidden);
                rsp.Content = new StringContent("<h1>Access Forbidden</h1>", System.Text.Encoding.UTF8, "text/html");
                actionContext.Response = rsp;
                return Task.FromResult(rsp);
            }

            return continuation();
        }

        /// <summary>
        /// False lets the filter be applied only once per scope.
        /// </summary>
        public virtual bool AllowMultiple
        {
            get { return false; }
        }
    }
}
