/*
 * Facade over CrestOrderFetcher for one account and tenant. It is not a collection itself, so
 * callers read list results from the CrestCollection that ExecuteAsync returns and follow links
 * from the orders it returns.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using TalleRex.Providers.o365.Api.Fetchers;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    /// <summary>
    /// Provides should use links from Response object.
    /// </summary>
    [JsonObject]
    public class CrestOrderCollection
    {
        private CrestOrderFetcher _fetcher;

        public CrestOrderCollection(Uri baseUri, string authString, string clientId, string clientSecret, string resourceUrl, string partnerAccountId, string tenantId)
        {
            _fetcher = new CrestOrderFetcher(baseUri, authString, clientId, clientSecret, resourceUrl, partnerAccountId, tenantId);
        }


        public Task<CrestCollection<CrestOrder>> ExecuteAsync()
        {
            return _fetcher.ExecuteAsync();
        }

        public Task<CrestOrder> AddAsync(CrestOrder order)
        {
            // Before posting, the fetcher replaces the order's RecipientCustomerId with the
            // customer found for this tenant.
            return _fetcher.AddAsync(order);
        }

        public Task<CrestOrder> GetByLink(CrestLinks link)
        {
            return _fetcher.GetByLink(link);
        }

        public Task<CrestOrder> UpdateAsync(CrestOrder order)
        {
            // Needs order.Links.Patch, so pass an order received from the API; a newly constructed
            // CrestOrder has no Links.
            return _fetcher.UpdateAsync(order);
        }
    }
}
