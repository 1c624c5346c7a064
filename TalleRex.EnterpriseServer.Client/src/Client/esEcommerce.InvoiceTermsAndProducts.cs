/*
 * Exposes the esEcommerce operations for product categories, subscription billing addresses,
 * invoice terms, products and plan pricing as client calls. Each call posts one request body to a
 * fixed relative endpoint path. Every method resolves its path through EnviromentHelper.GetUri,
 * passes the URI and body to the inherited SendPostRequestAsync, and throws the exception from
 * response.GetException when the ApiResponse reports failure. Calls with a result read
 * response.Data only after that check. Most operations come as a pair: the Async variant awaits
 * the request, while the blocking variant wraps the same call in AsyncHelpers.RunSync.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esEcommerce : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		
		// UpdateEcProductCategory (Post, async, no result)
		public async System.Threading.Tasks.Task UpdateEcProductCategoryAsync(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category)
		{
			// Uses the overload with one type argument, which yields a plain ApiResponse with no
			// Data, so the call can only report success or failure; the category object is the
			// whole request body.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory>(EnviromentHelper.GetUri("esEcommerce/UpdateEcProductCategory"), category);
			// A failed response is never handed back: the exception built by GetException is
			// thrown instead, so the returned task faults on any unsuccessful response.
			if (!response.IsSuccess) throw response.GetException();
		}
		// DeleteEcProductCategory (Post, sync, no result)
		public void DeleteEcProductCategory(int id)
		{
			// RunSync lets a synchronous caller use SendPostRequestAsync; the lambda defers
			// starting the request until RunSync invokes it. The bare id is the entire body, with
			// int as its declared body type.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/DeleteEcProductCategory"), id));
			// Same failure rule as the awaited form, except the exception comes straight out of
			// this method rather than through a faulted task.
			if (!response.IsSuccess) throw response.GetException();
		}
		/// <summary>
		/// Posts to the same path string as the blocking DeleteEcProductCategory; the two literals
		/// are separate, so renaming the endpoint means editing both.
		/// </summary>
		public async System.Threading.Tasks.Task DeleteEcProductCategoryAsync(int id)
		{
			// The body type argument is int here, while the Get calls below send their int
			// arguments with object as the body type.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/DeleteEcProductCategory"), id);
			if (!response.IsSuccess) throw response.GetException();
		}
		// GetEcProductCategory (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory GetEcProductCategory(int id)
		{
			// The overload with two type arguments names the expected result type first and the
			// body type second; with object as the body type the int id is boxed before it is
			// posted.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategory"), id));
			if (!response.IsSuccess) throw response.GetException();
			// Data is read only after the success check, so a caller never receives the payload of
			// a failed response.
			return response.Data;
		}
		/// <summary>
		/// Awaitable twin of GetEcProductCategory: same path, same object-typed body, same
		/// throw-before-return order.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory> GetEcProductCategoryAsync(int id)
		{
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategory"), id);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// GetEcProductCategories (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[] GetEcProductCategories(int userId)
		{
			// The user id is posted as the bare body and the array is returned straight from Data,
			// with no filtering or sorting on the client.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategories"), userId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[]> GetEcProductCategoriesAsync(int userId)
		{
			// Identical request to the blocking variant; only the waiting differs, so both always
			// hit GetEcProductCategories with the same body.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategories"), userId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// GetEcSubscriptionBillingAddress (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId)
		{
			// Two values cannot travel as one bare body, so they are packed into a
			// SubscriptionBillingAddressBody<int, int> in the order userId, then subscriptionId.
			// Both are int, so swapping the arguments at a call site still compiles but sends the
			// values in the wrong slots.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionBillingAddress"), new SubscriptionBillingAddressBody<int, int>(userId, subscriptionId)));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress> GetEcSubscriptionBillingAddressAsync(int userId, int subscriptionId)
		{
			// Builds a fresh SubscriptionBillingAddressBody in the same argument order as the
			// blocking variant; keep the order identical in both if either changes.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress, object>(EnviromentHelper.GetUri("esEcommerce/GetEcSubscriptionBillingAddress"), new SubscriptionBillingAddressBody<int, int>(userId, subscriptionId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// CreateEcSubscriptionBillingAddress (Post, sync, no result)
		public void CreateEcSubscriptionBillingAddress(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
		{
			// The whole address object is the body and only success or failure comes back, so any
			// identifier assigned on the server is not returned here.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress>(EnviromentHelper.GetUri("esEcommerce/CreateEcSubscriptionBillingAddress"), address));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task CreateEcSubscriptionBillingAddressAsync(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
		{
			// Awaited form of the create call above; a failed response faults the task with the
			// exception from GetException.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress>(EnviromentHelper.GetUri("esEcommerce/CreateEcSubscriptionBillingAddress"), address);
			if (!response.IsSuccess) throw response.GetException();
		}
		// UpdateEcSubscriptionBillingAddress (Post, sync, no result)
		public void UpdateEcSubscriptionBillingAddress(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
		{
			// Posts the full address object to the update path; the call returns nothing, so a
			// caller wanting the stored state must fetch it again with
			// GetEcSubscriptionBillingAddress.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress>(EnviromentHelper.GetUri("esEcommerce/UpdateEcSubscriptionBillingAddress"), address));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task UpdateEcSubscriptionBillingAddressAsync(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
		{
			// Same update request as the blocking variant, awaited instead of run through RunSync.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress>(EnviromentHelper.GetUri("esEcommerce/UpdateEcSubscriptionBillingAddress"), address);
			if (!response.IsSuccess) throw response.GetException();
		}
		// CreateEcInvoiceTerm (Post, sync, no result)
		public void CreateEcInvoiceTerm(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
		{
			// The InvoiceTerm object is the entire body; the non-generic response means nothing
			// from the created term is returned.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm>(EnviromentHelper.GetUri("esEcommerce/CreateEcInvoiceTerm"), term));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task CreateEcInvoiceTermAsync(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
		{
			// Awaited form of CreateEcInvoiceTerm with the same path and body.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm>(EnviromentHelper.GetUri("esEcommerce/CreateEcInvoiceTerm"), term);
			if (!response.IsSuccess) throw response.GetException();
		}
		// UpdateEcInvoiceTerm (Post, sync, no result)
		public void UpdateEcInvoiceTerm(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
		{
			// Sends the complete InvoiceTerm to the update path; the client does not compare it
			// with any earlier copy before posting.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm>(EnviromentHelper.GetUri("esEcommerce/UpdateEcInvoiceTerm"), term));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task UpdateEcInvoiceTermAsync(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
		{
			// Awaited form of UpdateEcInvoiceTerm.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm>(EnviromentHelper.GetUri("esEcommerce/UpdateEcInvoiceTerm"), term);
			if (!response.IsSuccess) throw response.GetException();
		}
		// SetEcDefaultInvoiceTerm (Post, sync, no result)
		public void SetEcDefaultInvoiceTerm(int id)
		{
			// Only the term id is posted; the request carries no other data, and success is
			// signalled solely by the absence of an exception.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/SetEcDefaultInvoiceTerm"), id));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task SetEcDefaultInvoiceTermAsync(int id)
		{
			// Awaited form of SetEcDefaultInvoiceTerm with the same int body.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/SetEcDefaultInvoiceTerm"), id);
			if (!response.IsSuccess) throw response.GetException();
		}
		// DeleteEcInvoiceTerm (Post, sync, no result)
		public void DeleteEcInvoiceTerm(int id)
		{
			// The id is the only body value; an unsuccessful delete surfaces as the exception from
			// GetException rather than as a return value.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/DeleteEcInvoiceTerm"), id));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task DeleteEcInvoiceTermAsync(int id)
		{
			// Awaited form of DeleteEcInvoiceTerm.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/DeleteEcInvoiceTerm"), id);
			if (!response.IsSuccess) throw response.GetException();
		}
		// GetEcInvoiceTerms (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[] GetEcInvoiceTerms()
		{
			// The endpoint takes no argument, yet a new EmptyBody instance is posted so the
			// request still carries a body object instead of a null value.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerms"), new EmptyBody()));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[]> GetEcInvoiceTermsAsync()
		{
			// Creates its own EmptyBody per call, so no body instance is shared between concurrent
			// requests.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerms"), new EmptyBody());
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// GetEcInvoiceTerm (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcInvoiceTerm(int id)
		{
			// Same shape as GetEcProductCategory: the int id goes out boxed as an object body and
			// the term comes back from Data after the success check.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerm"), id));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> GetEcInvoiceTermAsync(int id)
		{
			// Awaited form of GetEcInvoiceTerm.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerm"), id);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// GetEcUserInvoiceTerm (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcUserInvoiceTerm(int userId)
		{
			// The int sent here is a user id; this method differs from GetEcInvoiceTerm only in
			// its path, so passing a term id instead still compiles.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcUserInvoiceTerm"), userId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> GetEcUserInvoiceTermAsync(int userId)
		{
			// Awaited form of GetEcUserInvoiceTerm with the user id as the body.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcUserInvoiceTerm"), userId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// CreateEcProduct (Post, sync, no result)
		public void CreateEcProduct(TalleRex.EnterpriseServer.Base.Ecommerce.Product product)
		{
			// The Product object is the whole body; the non-generic response returns nothing about
			// the created product.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product>(EnviromentHelper.GetUri("esEcommerce/CreateEcProduct"), product));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task CreateEcProductAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Product product)
		{
			// Awaited form of CreateEcProduct.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product>(EnviromentHelper.GetUri("esEcommerce/CreateEcProduct"), product);
			if (!response.IsSuccess) throw response.GetException();
		}
		// UpdateEcProduct (Post, sync, no result)
		public void UpdateEcProduct(TalleRex.EnterpriseServer.Base.Ecommerce.Product product)
		{
			// Posts the full Product to the update path and returns nothing on success.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product>(EnviromentHelper.GetUri("esEcommerce/UpdateEcProduct"), product));
			if (!response.IsSuccess) throw response.GetException();
		}
		public async System.Threading.Tasks.Task UpdateEcProductAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Product product)
		{
			// Awaited form of UpdateEcProduct.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.Product>(EnviromentHelper.GetUri("esEcommerce/UpdateEcProduct"), product);
			if (!response.IsSuccess) throw response.GetException();
		}
		// SetEcProductPricing (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceChange[] SetEcProductPricing(int planId, decimal? cost, TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceUpdate[] prices, bool allowLargeChange = false)
		{
			// Four values are packed into one ProductPricingBody in the order planId, cost,
			// prices, allowLargeChange. The nullable cost is forwarded unchanged, null included.
			// For example, SetEcProductPricing(7, null, prices) sends planId 7, cost null, the
			// given array and allowLargeChange false. The EcPriceChange array in Data is returned
			// only after the success check.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceChange[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceChange[], object>(EnviromentHelper.GetUri("esEcommerce/SetEcProductPricing"), new ProductPricingBody<int, decimal?, TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceUpdate[], bool>(planId, cost, prices, allowLargeChange)));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		/// <summary>
		/// Repeats the default of false for allowLargeChange; if one variant's default changed and
		/// the other's did not, the same call would send different bodies depending on which
		/// variant was used.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceChange[]> SetEcProductPricingAsync(int planId, decimal? cost, TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceUpdate[] prices, bool allowLargeChange = false)
		{
			// Builds the ProductPricingBody with the same argument order as the blocking variant.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceChange[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceChange[], object>(EnviromentHelper.GetUri("esEcommerce/SetEcProductPricing"), new ProductPricingBody<int, decimal?, TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceUpdate[], bool>(planId, cost, prices, allowLargeChange));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// GetEcMosReconciliation (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.EcMosAddonReconciliation[] GetEcMosReconciliation(int? planId = null)
		{
			// planId is posted as the whole body and defaults to null, so a call with no argument
			// posts a null body value; how the endpoint treats null is decided on the server.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcMosAddonReconciliation[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcMosAddonReconciliation[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcMosReconciliation"), planId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcMosAddonReconciliation[]> GetEcMosReconciliationAsync(int? planId = null)
		{
			// Same nullable body and default as the blocking variant; both hit
			// GetEcMosReconciliation with identical payloads.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcMosAddonReconciliation[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcMosAddonReconciliation[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcMosReconciliation"), planId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		// GetEcPriceRowUsage (Post, sync, with result)
		public TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceRowUsage[] GetEcPriceRowUsage(int planId)
		{
			// Unlike GetEcMosReconciliation, planId is required here and is posted as a boxed int
			// body.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceRowUsage[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceRowUsage[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcPriceRowUsage"), planId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceRowUsage[]> GetEcPriceRowUsageAsync(int planId)
		{
			// Awaited form of GetEcPriceRowUsage, returning the array from Data once the response
			// reports success.
			TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceRowUsage[]> response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.EcPriceRowUsage[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcPriceRowUsage"), planId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
	}
}
