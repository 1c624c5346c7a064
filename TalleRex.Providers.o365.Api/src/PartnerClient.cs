/*
 * Groups the order, subscription and entitlement CREST collections behind one object. Each
 * collection is built from the same base URI, authority string, client id and secret, resource
 * URL, partner account and tenant.
 */
using System;
using TalleRex.Providers.o365.Api.Entities.CrestApi;

namespace TalleRex.Providers.o365.Api
{
    public class PartnerClient
    {
        public PartnerClient(Uri baseUri,
                              string authString,
                              string clientId,
                              string clientSecret,
                              string resourceUrl,
                              string partnerAccountId,
                              string tenantId)
        {
            // All three collections are created eagerly here, and their private setters keep them
            // fixed after construction.
            CrestOrderCollection = new CrestOrderCollection(baseUri, authString, clientId, clientSecret, resourceUrl, partnerAccountId,
                tenantId);

            CrestSubscriptionCollection = new CrestSubscriptionCollection(baseUri, authString, clientId, clientSecret, resourceUrl, partnerAccountId,
                tenantId);

            CrestEntitlementsCollection = new CrestEntitlementsCollection(baseUri, authString, clientId, clientSecret, resourceUrl, partnerAccountId,
                tenantId);
        }

        public CrestOrderCollection CrestOrderCollection { get; private set; }
        public CrestSubscriptionCollection CrestSubscriptionCollection { get; private set; }
        public CrestEntitlementsCollection CrestEntitlementsCollection { get; private set; }
    }
}
