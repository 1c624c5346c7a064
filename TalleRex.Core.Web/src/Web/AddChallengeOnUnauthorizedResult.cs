/*
 * Wraps another action result and, after it runs, adds a WWW-Authenticate challenge when the
 * response is 401 Unauthorized and has no challenge of the same scheme yet.
 * HttpAuthenticationChallengeContextExtensions.ChallengeWith places it around a challenge
 * context's existing result.
 */
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace TalleRex.Core.Web
{
    public class AddChallengeOnUnauthorizedResult : IHttpActionResult
    {
        public AddChallengeOnUnauthorizedResult(AuthenticationHeaderValue challenge, IHttpActionResult innerResult)
        {
            Challenge = challenge;
            InnerResult = innerResult;
        }

        public AuthenticationHeaderValue Challenge { get; private set; }

        public IHttpActionResult InnerResult { get; private set; }

        public async Task<System.Net.Http.HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            System.Net.Http.HttpResponseMessage response = await this.InnerResult.ExecuteAsync(cancellationToken);

            // The scheme match is an exact, case-sensitive string comparison. Non-401 responses
            // pass through untouched, so a 403 from the authorization filter never gets a
            // challenge.
            if (response.StatusCode == HttpStatusCode.Unauthorized && !response.Headers.WwwAuthenticate.Any((h) => h.Scheme == this.Challenge.Scheme))
            {
                response.Headers.WwwAuthenticate.Add(this.Challenge);
            }

            return response;
        }
    }
}
