/*
 * Facade that builds a CrestEntitlementsFetcher from seven connection settings and forwards
 * listing, by-id and by-link requests to it. Results come back in the returned tasks, and these
 * calls do not fill the Items this object inherits from CrestCollection.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using TalleRex.Providers.o365.Api.Fetchers;
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    public class CrestEntitlementsCollection : CrestCollection<CrestEntitlement>, ICrestFetcher<CrestEntitlement>
    {
        private CrestEntitlementsFetcher _fetcher;

        /// <summary>
        /// partnerAccountId goes into the fetcher's account id position, so the argument order must
        /// match the fetcher constructor.
        /// </summary>
        public CrestEntitlementsCollection(Uri baseUri, string authString, string clientId, string clientSecret, string resourceUrl, string partnerAccountId, string tenantId)
        {
            _fetcher = new CrestEntitlementsFetcher(baseUri, authString, clientId, clientSecret, resourceUrl, partnerAccountId, tenantId);
        }


        public Task<CrestCollection<CrestEntitlement>> ExecuteAsync()
        {
            return _fetcher.ExecuteAsync();
        }

        public Task<CrestEntitlement> GetById(Guid id)
        {
            return _fetcher.GetById(id);
        }

        public Task<CrestEntitlement> GetByLink(CrestLinks link)
        {
            return _fetcher.GetByLink(link);
        }
    }
}
