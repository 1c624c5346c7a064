/*
 * Client-side calls to a remote service for ecommerce products, their prices and customers'
 * payment profiles. Each operation comes in two forms, one that blocks and one that can be
 * awaited, and both post to the same relative route built by EnviromentHelper.GetUri. The
 * arguments become the POST body: a bare int when there is a single id, otherwise an anonymous
 * object whose property names match the parameters. After every request the response is checked:
 * if IsSuccess is false, the exception from GetException is thrown; otherwise Data is returned, or
 * nothing for the void operations. The methods keep no fields of their own and rely only on what
 * the inherited ServiceProxy provides.
 */
using TalleRex.Base.BaseProxy;
using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce : ServiceProxy
    {
        /// <summary>
        /// Blocking form of SetEcPriceRowsEnabledAsync. It posts the plan id, the wanted row states
        /// and the override flag as one object, and returns the EcPriceRowChange array the service
        /// sends back. The flag is always placed in the body, even when it keeps its default of
        /// false.
        /// </summary>
        public EcPriceRowChange[] SetEcPriceRowsEnabled(int planId, EcPriceRowState[] rows, bool allowDisableWithActiveSubscriptions = false)
        {
            // The anonymous object's property names become the body field names, so renaming
            // planId, rows or allowDisableWithActiveSubscriptions here changes what the endpoint
            // receives even though the method signature stays the same. AsyncHelpers.RunSync takes
            // the lambda that produces the request task and hands back its response, so
            // synchronous callers reuse the same SendPostRequestAsync path.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<EcPriceRowChange[], object>(EnviromentHelper.GetUri("esEcommerce/SetEcPriceRowsEnabled"), new
            {
                planId = planId,
                rows = rows,
                allowDisableWithActiveSubscriptions = allowDisableWithActiveSubscriptions
            }));
            // This turns a failed response into an exception, so callers never handle a response
            // object. Data is read only after this check passes.
            if (!response.IsSuccess) throw response.GetException();
            // Data is returned as deserialized; an empty array from the service reaches the caller
            // unchanged.
            return response.Data;
        }

        /// <summary>
        /// asynchronously sets a new ecommerce price rows enabled state for a given plan
        /// </summary>
        public async Task<EcPriceRowChange[]> SetEcPriceRowsEnabledAsync(int planId, EcPriceRowState[] rows, bool allowDisableWithActiveSubscriptions = false)
        {
            // Same route and same body shape as the blocking overload, and the two must be changed
            // together. Here the request task is awaited directly instead of going through
            // RunSync.
            var response = await SendPostRequestAsync<EcPriceRowChange[], object>(EnviromentHelper.GetUri("esEcommerce/SetEcPriceRowsEnabled"), new
            {
                planId = planId,
                rows = rows,
                allowDisableWithActiveSubscriptions = allowDisableWithActiveSubscriptions
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Blocking form of DeleteEcProductAsync. Nothing is returned, so the only sign of success
        /// is that no exception is thrown.
        /// </summary>
        public void DeleteEcProduct(int planId)
        {
            // The non-generic SendPostRequestAsync is used because no result data is read. The
            // plan id is posted by itself as the body instead of being wrapped in an object,
            // unlike the calls that take several arguments.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteEcProduct"), planId));
            // Without this check a failed delete would return silently, because there is no return
            // value to inspect.
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// asynchronously deletes ecommerce product represented with a hosting plan
        /// </summary>
        public async Task DeleteEcProductAsync(int planId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteEcProduct"), planId);
            if (!response.IsSuccess) throw response.GetException();
        }
        /// <summary>
        /// Blocking form of GetEcProductAsync. It posts only the plan id and returns the Product
        /// from Data.
        /// </summary>
        public Product GetEcProduct(int planId)
        {
            // The second type argument, object, is the body type. Passing a bare int makes the
            // plan id value itself the whole body.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Product, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProduct"), planId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets ecommerce product represented with a hosting plan
        /// </summary>
        public async Task<Product> GetEcProductAsync(int planId)
        {
            var response = await SendPostRequestAsync<Product, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProduct"), planId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetEcProductWitArchivedPricesAsync. It differs from GetEcProduct only
        /// in the route it posts to, so any difference in the returned prices comes from the
        /// service.
        /// </summary>
        public Product GetEcProductWitArchivedPrices(int planId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Product, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductWitArchivedPrices"), planId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets ecommerce product represented with a hosting plan including archived prices
        /// </summary>
        public async Task<Product> GetEcProductWitArchivedPricesAsync(int planId)
        {
            var response = await SendPostRequestAsync<Product, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductWitArchivedPrices"), planId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetCustomerProductsAsync. visibleInMarketPlace is nullable and is
        /// copied into the body object as given, null included, with no default substituted here.
        /// </summary>
        public Product[] GetCustomerProducts(int userId, bool isAddon, bool? visibleInMarketPlace)
        {
            // The fields are userId, isAddon and visibleInMarketPlace, in the same shape the async
            // overload builds.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Product[], object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerProducts"), new
            {
                userId = userId,
                isAddon = isAddon,
                visibleInMarketPlace = visibleInMarketPlace
            }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets all products available for a customer specified.
        /// </summary>
        public async Task<Product[]> GetCustomerProductsAsync(int userId, bool isAddon, bool? visibleInMarketPlace)
        {
            var response = await SendPostRequestAsync<Product[], object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerProducts"), new
            {
                userId = userId,
                isAddon = isAddon,
                visibleInMarketPlace = visibleInMarketPlace
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetAdminProductsAsync. It takes the same three arguments and builds the
        /// same body as GetCustomerProducts and differs only in the route, so take care not to mix
        /// the two up when editing either.
        /// </summary>
        public Product[] GetAdminProducts(int userId, bool isAddon, bool? visibleInMarketPlace)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Product[], object>(EnviromentHelper.GetUri("esEcommerce/GetAdminProducts"), new
            {
                userId = userId,
                isAddon = isAddon,
                visibleInMarketPlace = visibleInMarketPlace
            }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets all products available for administrator.
        /// </summary>
        public async Task<Product[]> GetAdminProductsAsync(int userId, bool isAddon, bool? visibleInMarketPlace)
        {
            var response = await SendPostRequestAsync<Product[], object>(EnviromentHelper.GetUri("esEcommerce/GetAdminProducts"), new
            {
                userId = userId,
                isAddon = isAddon,
                visibleInMarketPlace = visibleInMarketPlace
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetAddonProductsAsync. The first field is planId rather than userId,
        /// and includeDomains takes the place of isAddon.
        /// </summary>
        public Product[] GetAddonProducts(int planId, bool includeDomains, bool? visibleInMarketPlace)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Product[], object>(EnviromentHelper.GetUri("esEcommerce/GetAddonProducts"), new
            {
                planId = planId,
                includeDomains = includeDomains,
                visibleInMarketPlace = visibleInMarketPlace
            }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets addon products for a type specified with a hosting plan parameter.
        /// </summary>
        public async Task<Product[]> GetAddonProductsAsync(int planId, bool includeDomains, bool? visibleInMarketPlace)
        {
            var response = await SendPostRequestAsync<Product[], object>(EnviromentHelper.GetUri("esEcommerce/GetAddonProducts"), new
            {
                planId = planId,
                includeDomains = includeDomains,
                visibleInMarketPlace = visibleInMarketPlace
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of IsDomainProductAsync. It posts the plan id and returns the bool answer
        /// from the service.
        /// </summary>
        public bool IsDomainProduct(int planId)
        {
            // Failures throw before Data is read, so a false result comes from a successful
            // response and never stands for a failed request.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsDomainProduct"), planId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of IsDomainProduct. It posts the plan id to the same route and awaits the
        /// response instead of blocking.
        /// </summary>
        public async Task<bool> IsDomainProductAsync(int planId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsDomainProduct"), planId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetProductPricesAsync. Whether archived prices are wanted travels as a
        /// body field here, whereas GetEcProduct and GetEcProductWitArchivedPrices make that choice
        /// through separate routes.
        /// </summary>
        public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ProductPrice[], object>(EnviromentHelper.GetUri("esEcommerce/GetProductPrices"), new
            {
                planId = planId,
                includeArchivedPrices = includeArchivedPrices
            }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets the list of product prices for a product specified
        /// </summary>
        public async Task<ProductPrice[]> GetProductPricesAsync(int planId, bool includeArchivedPrices)
        {
            var response = await SendPostRequestAsync<ProductPrice[], object>(EnviromentHelper.GetUri("esEcommerce/GetProductPrices"), new
            {
                planId = planId,
                includeArchivedPrices = includeArchivedPrices
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetProductPriceAsync. priceid names a single price, not a plan, and is
        /// posted on its own as the body.
        /// </summary>
        public ProductPrice GetProductPrice(int priceid)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ProductPrice, object>(EnviromentHelper.GetUri("esEcommerce/GetProductPrice"), priceid));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets product price by specified identifier
        /// </summary>
        public async Task<ProductPrice> GetProductPriceAsync(int priceid)
        {
            var response = await SendPostRequestAsync<ProductPrice, object>(EnviromentHelper.GetUri("esEcommerce/GetProductPrice"), priceid);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetCustomerPaymentProfileAsync. Both the user id and the profile id go
        /// into one body object.
        /// </summary>
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<EsCustomerPaymentProfile, object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerPaymentProfile"), new
            {
                userId = userId,
                id = id
            }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets customer's PaymentProfile by its identifier
        /// </summary>
        public async Task<EsCustomerPaymentProfile> GetCustomerPaymentProfileAsync(int userId, int id)
        {
            var response = await SendPostRequestAsync<EsCustomerPaymentProfile, object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerPaymentProfile"), new
            {
                userId = userId,
                id = id
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of GetCustomerPaymentProfilesAsync. Only the user id is posted, as a bare
        /// int.
        /// </summary>
        public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<EsCustomerPaymentProfile[], object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerPaymentProfiles"), userId));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously gets the list of customer's PaymentProfiles
        /// </summary>
        public async Task<EsCustomerPaymentProfile[]> GetCustomerPaymentProfilesAsync(int userId)
        {
            var response = await SendPostRequestAsync<EsCustomerPaymentProfile[], object>(EnviromentHelper.GetUri("esEcommerce/GetCustomerPaymentProfiles"), userId);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of CreateCustomerPaymentProfileAsync. The int returned is whatever the
        /// service places in Data on success. attachedCustomerProfileId is put into the body
        /// unchanged, null included.
        /// </summary>
        public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, string attachedCustomerProfileId)
        {
            // The profile is nested as the customerPaymentProfile field of the body, so its own
            // properties are serialized beneath that name rather than at the top level.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEcommerce/CreateCustomerPaymentProfile"), new
            {
                userId = userId,
                customerPaymentProfile = customerPaymentProfile,
                attachedCustomerProfileId = attachedCustomerProfileId
            }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// Asynchronously inserts a new customer's paymentProfile
        /// </summary>
        public async Task<int> CreateCustomerPaymentProfileAsync(int userId, EsCustomerPaymentProfile customerPaymentProfile, string attachedCustomerProfileId)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEcommerce/CreateCustomerPaymentProfile"), new
            {
                userId = userId,
                customerPaymentProfile = customerPaymentProfile,
                attachedCustomerProfileId = attachedCustomerProfileId
            });
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
        /// <summary>
        /// Blocking form of UpdateCustomerPaymentProfileAsync. Nothing is returned, so a completed
        /// update is known only because no exception was thrown.
        /// </summary>
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            // The body carries the user id next to the whole profile object; the profile's own
            // identifier travels inside customerPaymentProfile.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateCustomerPaymentProfile"), new
            {
                userId = userId,
                customerPaymentProfile = customerPaymentProfile
            }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Asynchronously updates an existing customer's PaymentProfile
        /// </summary>
        public async Task UpdateCustomerPaymentProfileAsync(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateCustomerPaymentProfile"), new
            {
                userId = userId,
                customerPaymentProfile = customerPaymentProfile
            });
            if (!response.IsSuccess) throw response.GetException();
        }
        /// <summary>
        /// Blocking form of DeleteCustomerPaymentProfileAsync. Like the single-profile lookup, it
        /// posts userId and id together in one object.
        /// </summary>
        public void DeleteCustomerPaymentProfile(int userId, int id)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteCustomerPaymentProfile"), new
            {
                userId = userId,
                id = id
            }));
            if (!response.IsSuccess) throw response.GetException();
        }

        /// <summary>
        /// Asynchronously deletes an existing customer's PaymentProfile
        /// </summary>
        public async Task DeleteCustomerPaymentProfileAsync(int userId, int id)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteCustomerPaymentProfile"), new
            {
                userId = userId,
                id = id
            });
            if (!response.IsSuccess) throw response.GetException();
        }
        /// <summary>
        /// Blocking form of GetPaymentProfileTypesAsync. The user id, spelled userid here, is
        /// posted as a bare int.
        /// </summary>
        public PaymentProfileType[] GetPaymentProfileTypes(int userid)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<PaymentProfileType[], object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTypes"), userid));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

         /// <summary>
         /// Asynchronously returns  the set of "customer payment profile types" available (used by customers to enroll their credit cards)
         /// </summary>
        public async Task<PaymentProfileType[]> GetPaymentProfileTypesAsync(int userid)
        {
            // The route and body match the blocking overload, so a change to either must be made
            // in the other as well.
            var response = await SendPostRequestAsync<PaymentProfileType[], object>(EnviromentHelper.GetUri("esEcommerce/GetPaymentProfileTypes"), userid);
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
