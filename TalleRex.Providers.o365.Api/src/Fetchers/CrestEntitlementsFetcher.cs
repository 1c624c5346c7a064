/*
 * Reads a customer's entitlements. Each public method first looks up the customer synchronously by
 * identity, using the inherited TenantId and _accountId. It then puts that customer's Id into the
 * request path and also passes it as an extra argument to the inherited async call. The customer
 * lookup is repeated on every call, because nothing stores its result.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;

namespace TalleRex.Providers.o365.Api.Fetchers
{
    public class CrestEntitlementsFetcher : CrestFetcher<CrestEntitlement>
    {
        public CrestEntitlementsFetcher(Uri baseUri, string authString, string clientId, string clientSecret,
            string resourceUrl, string accountId, string tenantId) : base(baseUri, authString, clientId, clientSecret,
            resourceUrl, accountId, tenantId)
        {
        }

        public override Task<CrestCollection<CrestEntitlement>> ExecuteAsync()
        {
            // The customer's Id is needed both as the first path segment and as the last argument,
            // so the lookup must finish before the entitlement request is built.
            var customer = Get<CrestCustomer>(
                $"customers/get-by-identity?provider=AAD&type=external_group&tid={TenantId}&etid={_accountId}", null);

            return GetAsync<CrestCollection<CrestEntitlement>>(
                $"{customer.Id}/Entitlements", customer.Id);
        }

        public override Task<CrestEntitlement> GetById(Guid id)
        {
            var customer = Get<CrestCustomer>(
                $"customers/get-by-identity?provider=AAD&type=external_group&tid={TenantId}&etid={_accountId}", null);

            // The id Guid is formatted into the path, for example
            // "{customerId}/Entitlements/{id}".
            return GetAsync<CrestEntitlement>($"{customer.Id}/Entitlements/{id}", customer.Id);
        }

        public override Task<CrestEntitlement> GetByLink(CrestLinks link)
        {
            var customer = Get<CrestCustomer>(
                $"customers/get-by-identity?provider=AAD&type=external_group&tid={TenantId}&etid={_accountId}", null);

            // Unlike the base GetByLink, this passes null as the second argument and the looked-up
            // customer Id as the third, instead of default(T) and null.
            return ExecuteLink<CrestEntitlement>(link, null, customer.Id);
        }
    }
}
