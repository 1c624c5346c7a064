/*
 * Facade over CrestSubscriptionFetcher that lists a customer's subscriptions, follows subscription
 * links and posts state actions. Results come back in the returned tasks, and these calls do not
 * fill the Items this object inherits.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using TalleRex.Providers.o365.Api.Fetchers;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    [JsonObject]
    public class CrestSubscriptionCollection : CrestCollection<CrestSubscription>
    {
        /// <summary>
        /// Each instance gets one fetcher, built once in the constructor from the same seven
        /// connection settings.
        /// </summary>
        private CrestSubscriptionFetcher _fetcher;

        public CrestSubscriptionCollection(Uri baseUri, string authString, string clientId, string clientSecret, string resourceUrl, string partnerAccountId, string tenantId)
        {
            _fetcher = new CrestSubscriptionFetcher(baseUri, authString, clientId, clientSecret, resourceUrl, partnerAccountId, tenantId);
        }


        public Task<CrestCollection<CrestSubscription>> ExecuteAsync()
        {
            return _fetcher.ExecuteAsync();
        }

        public Task<CrestSubscription> GetByLink(CrestLinks link)
        {
            return _fetcher.GetByLink(link);
        }
        /// <summary>
        /// Posts the subscription to the action endpoint "{accountId}/subscriptions/{subscriptionId}/{action}".
        /// </summary>
        /// <param name="subscription">subscription for resulting url</param>
        /// <param name="action">suspend \ unsuspend</param>
        public Task<CrestSubscription> PostAsync(CrestSubscription subscription, string action)
        {
            // With account id A, subscription id S and action "suspend", the fetcher posts the
            // subscription to A/subscriptions/S/suspend.
            return _fetcher.PostAsync(subscription, action);
        }
    }
}
