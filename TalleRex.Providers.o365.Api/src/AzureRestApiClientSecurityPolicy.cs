/*
 * Reads and replaces the subscription's default Azure Security Center policy, with each method
 * making one blocking request using freshly built headers.
 */
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.o365.Api.Http;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api
{
    public class AzureRestApiClientSecurityPolicy : AzureRestApiClientBase
    {
        public AzureRestApiClientSecurityPolicy(string clientId, string clientSecret, string partnerUserName, string partnerPassword, string tenantId, string subscriptionId, string cspApplicationId, string cspApplicationSecret, string refreshToken, bool useRefreshToken) : base(clientId, clientSecret, partnerUserName, partnerPassword, tenantId, subscriptionId, cspApplicationId, cspApplicationSecret, refreshToken, useRefreshToken)
        {
        }

        /// <summary>
        /// Both methods address the same policy, named default, at subscription scope;
        /// RequestManager errors surface through .Result as an AggregateException.
        /// </summary>
        public SecurityPolicy GetSecurityPolicy()
        {
            HeaderParameters headers = GetRequiredHeaders();
            return Task.Run(async () => await RequestManager.Get<SecurityPolicy>($"subscriptions/{SubscriptionId}//providers/microsoft.Security/policies/default?api-version=2015-06-01-preview", "application/json", headers)).Result;
        }

        /// <summary>
        /// Sends the supplied policy as the PUT body and returns the policy parsed from the
        /// response, not the argument object.
        /// </summary>
        public SecurityPolicy UpdateSecurityPolicy(SecurityPolicy securityPolicy)
        {
            HeaderParameters headers = GetRequiredHeaders();
            return Task.Run(async () => await RequestManager.Put<SecurityPolicy>($"subscriptions/{SubscriptionId}//providers/microsoft.Security/policies/default?api-version=2015-06-01-preview", "application/json", headers, securityPolicy)).Result;
        }
    }
}
