/*
 * Order access for one partner account. Listing and adding first look up the tenant's customer by
 * identity, then use its id to filter the order list or to address a new order. Single orders are
 * read by id or by following a link, and updates follow the order's own patch link.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using System;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api.Fetchers
{
    public class CrestOrderFetcher : CrestFetcher<CrestOrder>
    {

        public CrestOrderFetcher(Uri baseUri, string authString, string clientId, string clientSecret, string resourceUrl, string accountId, string tenantId) : base(baseUri, authString, clientId, clientSecret, resourceUrl, accountId, tenantId)
        {

        }

        public override Task<CrestCollection<CrestOrder>> ExecuteAsync()
        {
            // Get's result is used directly, so the customer lookup finishes before the orders
            // request is built; tid is the tenant id and etid is the account id.
            var customer = Get<CrestCustomer>(string.Format("customers/get-by-identity?provider=AAD&type=external_group&tid={0}&etid={1}", TenantId, _accountId));
            var url = string.Format("{0}/orders?recipient_customer_id={1}", _accountId, customer.Id);
            return GetAsync<CrestCollection<CrestOrder>>(url);
        }

        public Task<CrestOrder> AddAsync(CrestOrder order)
        {
            var customer = Get<CrestCustomer>(string.Format("customers/get-by-identity?provider=AAD&type=external_group&tid={0}&etid={1}", TenantId, _accountId));
            // Any recipient id the caller set is replaced by the id of the customer found in the
            // lookup.
            order.RecipientCustomerId = customer.Id ?? new Guid();
            var url = string.Format("{0}/orders", _accountId);
            return PostAsync(url, order);
        }

        public override Task<CrestOrder> GetById(Guid id)
        {
            return GetAsync<CrestOrder>(string.Format("{0}/orders/{1}", _accountId, id));
        }

        public override Task<CrestOrder> GetByLink(CrestLinks link)
        {
            return ExecuteLink<CrestOrder>(link);
        }

        public Task<CrestOrder> UpdateAsync(CrestOrder order)
        {
            return ExecuteLink<CrestOrder>(order.Links.Patch, order);
        }
    }
}
