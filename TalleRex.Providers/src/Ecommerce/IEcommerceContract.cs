namespace TalleRex.Providers.Ecommerce
{
	using System.ServiceModel;
	using System;
	
	
	/// <summary>
	/// Defines an eCommerce service contract.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[ServiceContractAttribute(Namespace="http://elvilio/TalleRex/server/", Name="Ecommerce")]
	[TalleRex.Core.Web.WCF.SoapHeadersAttribute()]
	public interface IEcommerceContract
	{
		
		/// <summary>
		/// Verifies the provider settings.
		/// </summary>
		/// <param name="apiLoginId">The API gateway login id.</param>
		/// <param name="apiTransactionKey">The API gateway transaction key.</param>
		/// <param name="environment">The API gateway usage environment.</param>
		/// <returns>Verification response flag.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment);
		
		/// <summary>
		/// Creates a new customer profile.
		/// </summary>
		/// <param name="customerProfile">An customer profile object containing data of a profile that you want to create.</param>
		/// <returns>An id assigned to the profile.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string CreateCustomerProfile(CustomerProfile customerProfile);
		
		/// <summary>
		/// Updates the customer profile.
		/// </summary>
		/// <param name="customerProfile">An customer profile object containing data of a profile that you want to update.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateCustomerProfile(CustomerProfile customerProfile);
		
		/// <summary>
		/// Deletes the customer profile.
		/// </summary>
		/// <param name="id">The id assigned to the customer profile you want to delete.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void DeleteCustomerProfile(string id);
		
		
		/// <summary>
		/// Gets an array of existing customer profiles.
		/// </summary>
		/// <param name="excludeIds">Customer profile ids to exclude from list.</param>
		/// <returns>An array of customer profiles.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		CustomerProfile[] GetCustomerProfiles(string[] excludeIds);
		
		/// <summary>
		/// Gets the customer profile information.
		/// </summary>
		/// <param name="id">The id of the customer profile you want to get.</param>
		/// <returns>Customer profile information.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		CustomerProfile GetCustomerProfile(string id);
		
		/// <summary>
		/// Deletes the customer payment profile.
		/// </summary>
		/// <param name="customerProfileId">The id of the customer profile to delete payment profile from.</param>
		/// <param name="customerPaymentProfileId">The id of the customer payment profile to delete.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId);
		
		/// <summary>
		/// Updates the customer payment profile.
		/// </summary>
		/// <param name="customerProfileId">The customer profile id to update payment profile for.</param>
		/// <param name="paymentProfile">The customer payment profile to update.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile);
		
		/// <summary>
		/// Creates a customer payment profile.
		/// </summary>
		/// <param name="customerProfileId">The customer profile id to create payment profile for.</param>
		/// <param name="paymentProfile">The customer payment profile to create.</param>
		/// <returns>The payment customer profile assigned id.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile);
		
		/// <summary>
		/// Creates a payment transaction.
		/// </summary>
		/// <param name="customerProfileId">The customer profile id to create transaction for.</param>
		/// <param name="transaction">The transaction information to use for payment transaction.</param>
		/// <returns>The id assigned to the created transaction.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string CreateTransaction(string customerProfileId, Transaction transaction);
		
		/// <summary>
		/// Gets the payment transaction details.
		/// </summary>
		/// <param name="id">The id assigned to the payment transaction you want to get details for.</param>
		/// <returns>Payment transaction details.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TransactionDetails GetTransactionDetails(string id);

		/// <summary>
		/// Verifies the TaxJar service settings.
		/// </summary>
		/// <param name="apiToken">The API authentication token to use.</param>
		/// <param name="address">The test address to use.</param>
		/// <returns>True, if the settings are correct.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address);
		
		/// <summary>
		/// Validates the tax address.
		/// </summary>
		/// <param name="address">The address to validate.</param>
		/// <returns>A normalized address if the provided address was recognized, otherwise NULL.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address);
		
		/// <summary>
		/// Gets the taxes for a order.
		/// </summary>
		/// <param name="taxItems">An array of tax line items to compose an order from,</param>
		/// <param name="customerAddress">The customer billing address.</param>
		/// <param name="nexusAddresses">An array of addresses to use as nexus addresses.</param>
		/// <returns>An order price object containing shipping and taxes.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses);
		
		/// <summary>
		/// Gets the Tax Categories.
		/// </summary>
		/// <returns>An array of tax categories.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TaxJarCategory[] GetTaxJarCategories();
		
		/// <summary>
		/// Creates order transaction for TaxJar report.
		/// </summary>
		/// <param name="invoiceId">The id of the invoice that is related to tax jar transaction</param>
		/// <param name="invoiceDate">The invoice pepared date</param>
		/// <param name="customerAddress">The customer address</param>
		/// <param name="taxItems">An array of tax line items to compose an order from</param>
		/// <param name="taxesAmount">The total taxes amount</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void CreateTaxJarOrderTransaction(int invoiceId, System.DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount);
	}
}
