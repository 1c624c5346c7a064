/*
 * Forwards subscription, balance, refund, payment and Azure billing operations from the
 * esEcommerce service proxy to matching "esEcommerce/..." endpoints as POST requests. Each method
 * builds its URI through EnviromentHelper.GetUri, packs its arguments into an anonymous object as
 * the request body, and awaits SendPostRequestAsync. It then throws the response's exception when
 * IsSuccess is false. Blocking variants wrap the same call in AsyncHelpers.RunSync. Only the async
 * variants stay non-blocking. Paired methods share an endpoint string and payload shape, so a
 * change to one must be mirrored in the other.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Packages;


namespace TalleRex.EnterpriseServer.Client;

public partial class esEcommerce : ServiceProxy
{
	/// <summary>
	/// Returns the add-on list for a package and plan pair. The typed overload of
	/// SendPostRequestAsync deserializes the response body into PackageAddonInfo[].
	/// </summary>
	public async Task<PackageAddonInfo[]> GetPackageAddonsWithSubscriptionsAsync(int packageId, int planId)
	{
		// The anonymous object takes its property names from the parameter names, so renaming
		// packageId or planId changes the field names the endpoint receives.
		var response = await this.SendPostRequestAsync<PackageAddonInfo[], object>(this.EnviromentHelper.GetUri("esEcommerce/GetPackageAddonsWithSubscriptions"), new { packageId, planId });
		// The success check comes before Data is read, so a failed call surfaces as an exception
		// rather than as whatever Data holds on failure.
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Blocking delete. AsyncHelpers.RunSync holds the calling thread until the POST completes, and
	/// the async twin below should be preferred on threads that must stay free.
	/// </summary>
	public void DeleteEcSubscription(int userId, int id)
	{
		// The non-generic SendPostRequestAsync returns a plain ApiResponse, so success or the
		// thrown exception is the caller's only result.
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/DeleteEcSubscription"), new { userId, id }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	/// <summary>
	/// Same endpoint and payload as the blocking delete, awaited instead of run synchronously.
	/// </summary>
	public async Task DeleteEcSubscriptionAsync(int userId, int id)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/DeleteEcSubscription"), new { userId, id });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Sends the whole Subscription object along with an optional quantity. A null quantity is
	/// forwarded as given and not replaced here.
	/// </summary>
	public void UpdateEcSubscription(Subscription subscription, int? quantity)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/UpdateEcSubscription"), new { subscription, quantity }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task UpdateEcSubscriptionAsync(Subscription subscription, int? quantity)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/UpdateEcSubscription"), new { subscription, quantity });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Reads the balance of the subscription identified by userId and id as a decimal.
	/// </summary>
	public decimal GetSubscriptionBalance(int userId, int id)
	{
		ApiResponse<decimal> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetSubscriptionBalance"), new { userId, id }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Awaited form of the balance query, with an identical endpoint and body.
	/// </summary>
	public async Task<decimal> GetSubscriptionBalanceAsync(int userId, int id)
	{
		var response = await this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetSubscriptionBalance"), new { userId, id });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// The whole flag travels in the body under the name "whole". This file does not interpret it,
	/// so its meaning rests with the endpoint.
	/// </summary>
	public decimal GetSubscriptionRevenue(int userId, int id, bool whole)
	{
		ApiResponse<decimal> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetSubscriptionRevenue"), new { userId, id, whole }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	public async Task<decimal> GetSubscriptionRevenueAsync(int userId, int id, bool whole)
	{
		var response = await this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetSubscriptionRevenue"), new { userId, id, whole });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Quotes the charge for reactivating with a given price and next billing date.
	/// ReactivateEcSubscription takes the same userId, id, priceId and nextBillingAt, so a caller
	/// can quote first and then commit with the same values.
	/// </summary>
	public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
	{
		ApiResponse<decimal> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetReactivationSurcharge"), new { userId, subscriptionId, priceId, nextBillingAt }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	public async Task<decimal> GetReactivationSurchargeAsync(int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
	{
		var response = await this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetReactivationSurcharge"), new { userId, subscriptionId, priceId, nextBillingAt });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Takes the same payload shape as UpdateEcSubscription (subscription plus quantity) but calls
	/// a different endpoint and returns a decimal, so the two can be paired as preview and apply.
	/// </summary>
	public decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity)
	{
		ApiResponse<decimal> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetSubscriptionSurcharge"), new { subscription, quantity }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	public async Task<decimal> GetSubscriptionSurchargeAsync(Subscription subscription, int? quantity)
	{
		var response = await this.SendPostRequestAsync<decimal, object>(this.EnviromentHelper.GetUri("esEcommerce/GetSubscriptionSurcharge"), new { subscription, quantity });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Both atEndOfPeriod and immediatly are forwarded unchanged. No combination of the two is
	/// checked on this side. The field name "immediatly" is part of the wire format, so renaming
	/// the parameter changes what is sent.
	/// </summary>
	public void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/CancelEcSubscription"), new { userId, id, atEndOfPeriod, immediatly }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task CancelEcSubscriptionAsync(int userId, int id, bool atEndOfPeriod, bool immediatly)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/CancelEcSubscription"), new { userId, id, atEndOfPeriod, immediatly });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Returns the endpoint's boolean answer for the subscription.
	/// </summary>
	public bool HasActiveAzureForSubscription(int userId, int id)
	{
		ApiResponse<bool> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esEcommerce/HasActiveAzureForSubscription"), new { userId, id }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	public async Task<bool> HasActiveAzureForSubscriptionAsync(int userId, int id)
	{
		var response = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esEcommerce/HasActiveAzureForSubscription"), new { userId, id });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Returns the Azure entitlements linked to the subscription as an array, deserialized from the
	/// response.
	/// </summary>
	public LiveAzureEntitlement[] GetLiveAzureForSubscription(int userId, int id)
	{
		ApiResponse<LiveAzureEntitlement[]> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<LiveAzureEntitlement[], object>(this.EnviromentHelper.GetUri("esEcommerce/GetLiveAzureForSubscription"), new { userId, id }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	public async Task<LiveAzureEntitlement[]> GetLiveAzureForSubscriptionAsync(int userId, int id)
	{
		var response = await this.SendPostRequestAsync<LiveAzureEntitlement[], object>(this.EnviromentHelper.GetUri("esEcommerce/GetLiveAzureForSubscription"), new { userId, id });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Carries the same four fields as CancelEcSubscription and differs only in the endpoint path.
	/// Keep the parameter lists of the two in step.
	/// </summary>
	public void CancelEcSubscriptionWithAzureRemoval(int userId, int id, bool atEndOfPeriod, bool immediatly)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/CancelEcSubscriptionWithAzureRemoval"), new { userId, id, atEndOfPeriod, immediatly }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task CancelEcSubscriptionWithAzureRemovalAsync(int userId, int id, bool atEndOfPeriod, bool immediatly)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/CancelEcSubscriptionWithAzureRemoval"), new { userId, id, atEndOfPeriod, immediatly });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Commits a reactivation. Beyond the quote inputs it sends paymentProfileId and an optional
	/// quantity.
	/// </summary>
	public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/ReactivateEcSubscription"), new { userId, id, priceId, paymentProfileId, quantity, nextBillingAt }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task ReactivateEcSubscriptionAsync(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/ReactivateEcSubscription"), new { userId, id, priceId, paymentProfileId, quantity, nextBillingAt });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Records a refund of amount against the subscription. paymentProfileId may be null and is
	/// sent as given, and the amount is not range-checked here.
	/// </summary>
	public void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/ProcessEcSubscriptionRefund"), new { userId, id, paymentProfileId, amount, comment }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task ProcessEcSubscriptionRefundAsync(int userId, int id, int? paymentProfileId, decimal amount, string comment)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/ProcessEcSubscriptionRefund"), new { userId, id, paymentProfileId, amount, comment });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// The payload has ten fields, including per-invoice allocations in invoiceAmount, attachment
	/// ids, the transaction type and a check number. Each parameter name becomes a body field name,
	/// so the sync and async versions must list them identically.
	/// </summary>
	public void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, EcInvoicePayments[] invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/ProcessEcSubscriptionOfflinePayment"), new { userId, id, paymentProfileId, amount, invoiceAmount, comment, attachmentId, transactionType, checkNumber, offlineMode }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	/// <summary>
	/// Awaited twin of the offline payment call. Its anonymous object must keep the same ten
	/// members as the blocking form.
	/// </summary>
	public async Task ProcessEcSubscriptionOfflinePaymentAsync(int userId, int id, int? paymentProfileId, decimal amount, EcInvoicePayments[] invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/ProcessEcSubscriptionOfflinePayment"), new { userId, id, paymentProfileId, amount, invoiceAmount, comment, attachmentId, transactionType, checkNumber, offlineMode });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Applies a decimal adjustment with a comment and attachment ids. Neither the sign nor the
	/// size of amount is checked before sending.
	/// </summary>
	public void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/AdjustSubscriptionBalance"), new { userId, id, amount, comment, attachmentId }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task AdjustSubscriptionBalanceAsync(int userId, int id, decimal amount, string comment, int[] attachmentId)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/AdjustSubscriptionBalance"), new { userId, id, amount, comment, attachmentId });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Acts on the user as a whole. Only userId and a comment are sent, with no subscription id.
	/// </summary>
	public void WriteOffUserBalance(int userId, string comment)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/WriteOffUserBalance"), new { userId, comment }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task WriteOffUserBalanceAsync(int userId, string comment)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/WriteOffUserBalance"), new { userId, comment });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Fetches the Azure billing start date entries for a user's package.
	/// </summary>
	public EcAzureBillingStartDate[] GetAzureBillingStartDates(int userId, int packageId)
	{
		ApiResponse<EcAzureBillingStartDate[]> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<EcAzureBillingStartDate[], object>(this.EnviromentHelper.GetUri("esEcommerce/GetAzureBillingStartDates"), new { userId, packageId }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	public async Task<EcAzureBillingStartDate[]> GetAzureBillingStartDatesAsync(int userId, int packageId)
	{
		var response = await this.SendPostRequestAsync<EcAzureBillingStartDate[], object>(this.EnviromentHelper.GetUri("esEcommerce/GetAzureBillingStartDates"), new { userId, packageId });
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
	/// <summary>
	/// Targets one item by itemId rather than by package. The reason string travels with the new
	/// startDate.
	/// </summary>
	public void SetAzureBillingStartDate(int userId, int itemId, DateTime startDate, string reason)
	{
		ApiResponse response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/SetAzureBillingStartDate"), new { userId, itemId, startDate, reason }));
		if(!response.IsSuccess)
			throw response.GetException();
		
	}
	public async Task SetAzureBillingStartDateAsync(int userId, int itemId, DateTime startDate, string reason)
	{
		var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esEcommerce/SetAzureBillingStartDate"), new { userId, itemId, startDate, reason });
		if(!response.IsSuccess)
			throw response.GetException();
	}
	/// <summary>
	/// Requests a price breakdown for a new subscription, returned as TaxJarOrderPrice.
	/// </summary>
	public TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
	{
		// The seven fields include a nullable subscriptionId, an overridden price, the chosen
		// add-ons and an address. The method passes them through without combining or validating
		// them.
		ApiResponse<TaxJarOrderPrice> response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TaxJarOrderPrice, object>(this.EnviromentHelper.GetUri("esEcommerce/GetNewSubscriptionPrice"), new { userId, planId, priceId, overridenPrice, addons, subscriptionId, address }));
		if(!response.IsSuccess)
			throw response.GetException();
		return response.Data;
	}
}
