/*
 * Client-side proxy methods that forward subscription, pricing, transaction and file calls to the
 * server's esEcommerce endpoints over HTTP POST. Every method builds a relative URI with
 * EnviromentHelper.GetUri and sends its arguments as the request body through the inherited
 * SendPostRequestAsync. When IsSuccess is false, it throws the exception from
 * response.GetException; otherwise, if a result type is requested, it returns response.Data
 * unchanged. Most operations come in pairs: the async method awaits the request, and its
 * synchronous twin wraps the same call in AsyncHelpers.RunSync, which holds the calling thread
 * until the response arrives.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Base.BaseProxy.Helpers;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esEcommerce : ServiceProxy
	{
		/// <summary>
		/// Arguments are wrapped in an anonymous object, so each parameter name becomes a field
		/// name in the request body. This call sends overridenPrice, whereas NewSubscription sends
		/// overriddenPrice, so renaming either parameter changes what the server receives. A null
		/// subscriptionId goes into the body as a null field.
		/// </summary>
		public async Task<TaxJarOrderPrice> GetNewSubscriptionPriceAsync(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
		{
			var response = await SendPostRequestAsync<TaxJarOrderPrice, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetNewSubscriptionPrice"), new { userId, planId, priceId, overridenPrice, addons, subscriptionId, address });
			if (!response.IsSuccess)
			{
				// The error is taken from the response rather than built here, so callers see
				// whatever exception type GetException produces.
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Synchronous form of the surcharge query. It sends the same fields as the price query
		/// plus nextBillingAt and packageId, and returns a TaxJarOrderPrice. RunSync waits for the
		/// POST that the async twin would otherwise await.
		/// </summary>
		public TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarOrderPrice, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetNewSubscriptionSurcharge"), new { userId, planId, priceId, overridenPrice, nextBillingAt, packageId, addons, subscriptionId, address }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaitable twin of GetNewSubscriptionSurcharge, with an identical endpoint and body, so
		/// the two stay interchangeable only while both field lists are kept in step.
		/// </summary>
		public async Task<TaxJarOrderPrice> GetNewSubscriptionSurchargeAsync(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
		{
			var response = await SendPostRequestAsync<TaxJarOrderPrice, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetNewSubscriptionSurcharge"), new { userId, planId, priceId, overridenPrice, nextBillingAt, packageId, addons, subscriptionId, address });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Uses the SendPostRequestAsync overload without a result type, so only success is checked
		/// and nothing is returned. A failure surfaces solely as the thrown exception.
		/// paymentProfileId and subscriptionId are nullable and are sent as null when absent. The
		/// address is an EcSubscriptionBillingAddress, not the TaxJarAddress used by the price
		/// queries.
		/// </summary>
		public void NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(this.EnviromentHelper.GetUri($"esEcommerce/NewSubscription"), new { userId, planId, priceId, overriddenPrice, paymentProfileId, nextBillingAt, packageId, addons, subscriptionId, address }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Awaitable twin of NewSubscription. The task completes without a value once the server
		/// reports success, and faults with GetException's result otherwise.
		/// </summary>
		public async Task NewSubscriptionAsync(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address)
		{
			var response = await SendPostRequestAsync(this.EnviromentHelper.GetUri($"esEcommerce/NewSubscription"), new { userId, planId, priceId, overriddenPrice, paymentProfileId, nextBillingAt, packageId, addons, subscriptionId, address });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Posts userId and subscriptionId and returns the invoice array exactly as the server
		/// supplies it. No filtering happens on the client.
		/// </summary>
		public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EcInvoiceExtended[], object>(this.EnviromentHelper.GetUri($"esEcommerce/GetSubscriptionNotPaidInvoices"), new { userId, subscriptionId }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<EcInvoiceExtended[]> GetSubscriptionNotPaidInvoicesAsync(int userId, int subscriptionId)
		{
			var response = await SendPostRequestAsync<EcInvoiceExtended[], object>(this.EnviromentHelper.GetUri($"esEcommerce/GetSubscriptionNotPaidInvoices"), new { userId, subscriptionId });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// The anonymous object takes the parameter name, so its body field is spelled userid in
		/// lowercase, unlike the userId sent by neighbouring calls.
		/// </summary>
		public SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userid, int subscriptionId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SubscriptionsBriefInfo, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetSubscriptionBriefInfo"), new { userid, subscriptionId }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<SubscriptionsBriefInfo> GetSubscriptionBriefInfoAsync(int userid, int subscriptionId)
		{
			var response = await SendPostRequestAsync<SubscriptionsBriefInfo, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetSubscriptionBriefInfo"), new { userid, subscriptionId });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Unlike most calls, the bare userid integer is posted as the whole body rather than
		/// wrapped in an object, so the request carries no field name.
		/// </summary>
		public SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userid)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SubscriptionsBriefInfo, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetSubscriptionsBriefInfo"), userid));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<SubscriptionsBriefInfo> GetSubscriptionsBriefInfoAsync(int userid)
		{
			var response = await SendPostRequestAsync<SubscriptionsBriefInfo, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetSubscriptionsBriefInfo"), userid);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Returns the server's boolean verdict for this user and subscription. No check is made on
		/// the client side.
		/// </summary>
		public bool AllowChangeQuantity(int userId, int subscriptionId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri($"esEcommerce/AllowChangeQuantity"), new { userId, subscriptionId }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<bool> AllowChangeQuantityAsync(int userId, int subscriptionId)
		{
			var response = await SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri($"esEcommerce/AllowChangeQuantity"), new { userId, subscriptionId });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Row-window query in which startRow, maximumRows and sortColumn are passed through for
		/// the server to apply. Its userId, subscriptionId and openInvoices filter matches
		/// GetTransactionsDataSourceCount, so pass the same values to both to keep a window and its
		/// total consistent.
		/// </summary>
		public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataTable, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetTransactionsDataSource"), new { userId, subscriptionId, sortColumn, startRow, maximumRows, openInvoices }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DataTable> GetTransactionsDataSourceAsync(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
		{
			var response = await SendPostRequestAsync<DataTable, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetTransactionsDataSource"), new { userId, subscriptionId, sortColumn, startRow, maximumRows, openInvoices });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// fromDate is nullable and is sent as null when omitted. Results come back as typed
		/// EcTransactionItem objects rather than a DataTable.
		/// </summary>
		public EcTransactionItem[] GetEcTransactions(int userId, int? subscriptionId, bool openInvoices, DateTime? fromDate)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EcTransactionItem[], object>(this.EnviromentHelper.GetUri($"esEcommerce/GetEcTransactions"), new { userId, subscriptionId, openInvoices, fromDate }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<EcTransactionItem[]> GetEcTransactionsAsync(int userId, int? subscriptionId, bool openInvoices, DateTime? fromDate)
		{
			var response = await SendPostRequestAsync<EcTransactionItem[], object>(this.EnviromentHelper.GetUri($"esEcommerce/GetEcTransactions"), new { userId, subscriptionId, openInvoices, fromDate });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Takes the same three filter arguments as GetTransactionsDataSource, without the sort and
		/// row-window values, and returns the integer from the response.
		/// </summary>
		public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetTransactionsDataSourceCount"), new { userId, subscriptionId, openInvoices }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<int> GetTransactionsDataSourceCountAsync(int userId, int? subscriptionId, bool openInvoices)
		{
			var response = await SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetTransactionsDataSourceCount"), new { userId, subscriptionId, openInvoices });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Returns a DataTable for the single transactionId, so callers read the row from the table
		/// rather than from a typed object.
		/// </summary>
		public DataTable GetTransactionsRow(int userId, int transactionId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataTable, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetTransactionsRow"), new { userId, transactionId }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DataTable> GetTransactionsRowAsync(int userId, int transactionId)
		{
			var response = await SendPostRequestAsync<DataTable, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetTransactionsRow"), new { userId, transactionId });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// The transaction key is a string id, unlike the integer transactionId taken by
		/// GetTransactionsRow, and both values are sent as named fields.
		/// </summary>
		public TransactionDetails GetEcTransactionDetails(int userId, string id)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TransactionDetails, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetEcTransactionDetails"), new { userId, id }));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<TransactionDetails> GetEcTransactionDetailsAsync(int userId, string id)
		{
			var response = await SendPostRequestAsync<TransactionDetails, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetEcTransactionDetails"), new { userId, id });
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// The BrilalinFileInfo itself is posted as the body with no wrapper, and the integer in
		/// the response is returned unchanged.
		/// </summary>
		public int AddFile(BrilalinFileInfo file)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri($"esEcommerce/AddFile"), file));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<int> AddFileAsync(BrilalinFileInfo file)
		{
			var response = await SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri($"esEcommerce/AddFile"), file);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Posts the bare id as the body, as GetFileName does. This call returns the whole
		/// BrilalinFileInfo, while GetFileName returns only a string.
		/// </summary>
		public BrilalinFileInfo GetFile(int id)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BrilalinFileInfo, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetFile"), id));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<BrilalinFileInfo> GetFileAsync(int id)
		{
			var response = await SendPostRequestAsync<BrilalinFileInfo, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetFile"), id);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Lighter counterpart of GetFile that sends the same bare id but asks the server for a
		/// string alone.
		/// </summary>
		public string GetFileName(int id)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetFileName"), id));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaitable twin of GetFileName, with the same body and the same throw-on-failure rule.
		/// </summary>
		public async Task<string> GetFileNameAsync(int id)
		{
			var response = await SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri($"esEcommerce/GetFileName"), id);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}
	}
}
