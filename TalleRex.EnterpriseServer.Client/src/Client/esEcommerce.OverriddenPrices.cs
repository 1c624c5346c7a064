/*
 * Client-side wrappers for "esEcommerce/" server endpoints that read and set overridden
 * subscription prices, check whether overrides may be changed, and fetch an invoice PDF. Each
 * operation comes in a blocking form, which runs the async POST through AsyncHelpers.RunSync, and
 * an awaitable form that sends the same request. Both forms post to the URI from
 * EnviromentHelper.GetUri and throw the response's exception when IsSuccess is false. Otherwise
 * they return the response Data. Each pair shares an endpoint and payload shape, so a change to
 * one member must be mirrored in its partner.
 */
using System;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Ecomerce
        /// <summary>
        /// The result is nullable, so a null Data from the server reaches the caller unchanged
        /// rather than becoming zero.
        /// </summary>
        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType)
        {
            // The anonymous object takes its property names from the parameter names, so renaming
            // a parameter also renames the field posted to the server.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<decimal?, object>(EnviromentHelper.GetUri("esEcommerce/GetOverriddenPriceValue"), new
            {
                userId,
                subscriptionId,
                valueType
            }));

            // The success check comes before Data is read, so a failed call throws instead of
            // handing back a default value.
            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<decimal?> GetOverriddenPriceValueAsync(int userId, int subscriptionId, ProductPriceValueType valueType)
        {
            var response = await SendPostRequestAsync<decimal?, object>(EnviromentHelper.GetUri("esEcommerce/GetOverriddenPriceValue"), new
            {
                userId,
                subscriptionId,
                valueType
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Fetches the whole override record for the user and subscription, rather than the single
        /// value selected by a ProductPriceValueType.
        /// </summary>
        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ProductOverriddenPrice, object>(EnviromentHelper.GetUri("esEcommerce/GetOverriddenPrice"), new
            {
                userId,
                subscriptionId
            }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ProductOverriddenPrice> GetOverriddenPriceAsync(int userId, int subscriptionId)
        {
            var response = await SendPostRequestAsync<ProductOverriddenPrice, object>(EnviromentHelper.GetUri("esEcommerce/GetOverriddenPrice"), new
            {
                userId,
                subscriptionId
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// The price is nullable and is posted as given, so a null price is sent as a null field
        /// rather than being skipped.
        /// </summary>
        public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/SetOverriddenPriceValue"), new
            {
                userId,
                subscriptionId,
                price,
                valueType
            }));

            // This endpoint returns no data, so success is the only thing checked.
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public async Task SetOverriddenPriceValueAsync(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/SetOverriddenPriceValue"), new
            {
                userId,
                subscriptionId,
                price,
                valueType
            });

            if (!response.IsSuccess)
                throw response.GetException();
        }

        public bool AllowChangeOverriddenPrice()
        {
            // The endpoint takes no arguments, so an empty anonymous object is posted as the body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/AllowChangeOverriddenPrice"), new { }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<bool> AllowChangeOverriddenPriceAsync()
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/AllowChangeOverriddenPrice"), new { });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public byte[] GetConnectWiseInvoicePdf(string invoiceId)
        {
            // Unlike the other calls, the bare invoiceId string is the body, not wrapped in a
            // named field.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esEcommerce/GetConnectWiseInvoicePdf"), invoiceId));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<byte[]> GetConnectWiseInvoicePdfAsync(string invoiceId)
        {
            // Same body shape as the blocking form, and the PDF bytes come back as Data.
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esEcommerce/GetConnectWiseInvoicePdf"), invoiceId);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }
        #endregion
    }
}
