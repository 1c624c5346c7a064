/*
 * Extension methods that add an authentication challenge to a Web API challenge context by
 * wrapping its current result in AddChallengeOnUnauthorizedResult. The string overloads build the
 * header value from a scheme and an optional parameter and delegate to the third overload.
 */
using System;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Web.Http.Filters;

namespace TalleRex.Core.Web
{
    public static class HttpAuthenticationChallengeContextExtensions
    {
        public static void ChallengeWith(this HttpAuthenticationChallengeContext context, string scheme)
        {
            ChallengeWith(context, new AuthenticationHeaderValue(scheme));
        }

        public static void ChallengeWith(this HttpAuthenticationChallengeContext context, string scheme, string parameter)
        {
            ChallengeWith(context, new AuthenticationHeaderValue(scheme, parameter));
        }

        public static void ChallengeWith(this HttpAuthenticationChallengeContext context, AuthenticationHeaderValue challenge)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Wrapping keeps the earlier result instead of replacing it; repeated calls nest
            // wrappers, and a scheme already present is not added twice.
            context.Result = new AddChallengeOnUnauthorizedResult(challenge, context.Result);
        }
    }
}
