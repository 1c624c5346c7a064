/*
 * Subscription access for one partner account: the list is filtered by the customer found through
 * the tenant identity lookup, single subscriptions are read by id, and state actions are posted to
 * a path for each subscription.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Fetchers
{
    public class CrestSubscriptionFetcher : CrestFetcher<CrestSubscription>
    {
        public CrestSubscriptionFetcher(Uri baseUri, string authString, string clientId, string clientSecret, string resourceUrl, string accountId, string tenantId) : base(baseUri, authString, clientId, clientSecret, resourceUrl, accountId, tenantId)
        {

        }

        public override Task<CrestCollection<CrestSubscription>> ExecuteAsync()
        {
            // Same lookup as in CrestOrderFetcher: tid is the tenant id and etid is the account
            // id.
            var customer = Get<CrestCustomer>(string.Format("customers/get-by-identity?provider=AAD&type=external_group&tid={0}&etid={1}", TenantId, _accountId));

            return GetAsync<CrestCollection<CrestSubscription>>(string.Format("{0}/subscriptions?recipient_customer_id={1}", _accountId, customer.Id));
        }

        public override Task<CrestSubscription> GetById(Guid id)
        {
            return GetAsync<CrestSubscription>(string.Format("{0}/subscriptions/{1}", _accountId, id));
        }

        public Task<CrestSubscription> PostAsync(CrestSubscription subscription, string action)
        {
            // The explicit type argument binds this call to the inherited generic PostAsync; this
            // non-generic overload cannot match it, so the call does not recurse.
            return PostAsync<CrestSubscription>(string.Format("{0}/subscriptions/{1}/{2}", _accountId, subscription.Id.ToString(), action), subscription);
        }
    }
}
