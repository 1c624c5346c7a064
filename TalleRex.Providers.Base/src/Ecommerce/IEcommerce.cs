/*
 * Declares a payment-gateway provider that verifies credentials, manages customer profiles and the
 * payment profiles under them, creates and reads transactions, and verifies, calculates and
 * records taxes. Payment-profile and transaction calls are scoped by a customerProfileId string,
 * so they act on a customer profile identified by that value.
 */
namespace TalleRex.Providers.Ecommerce
{
	using System;

	public interface IEcommerce
	{
		bool VerifySettings(
			string apiLoginId,
			string apiTransactionKey,
			string environment
		);

		string CreateCustomerProfile(CustomerProfile customerProfile);

		void UpdateCustomerProfile(CustomerProfile customerProfile);

		void DeleteCustomerProfile(string id);

		CustomerProfile[] GetCustomerProfiles(string[] excludeIds);

		CustomerProfile GetCustomerProfile(string id);

		void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId);

		void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile);

		string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile);

		string CreateTransaction(string customerProfileId, Transaction transaction);

		TransactionDetails GetTransactionDetails(string id);

		bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address);

		TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address);

		TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses);

		TaxJarCategory[] GetTaxJarCategories();

		void CreateTaxJarOrderTransaction(int invoiceId, DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount);
	}
	
	/// <summary>
	/// Individual is 0, so it is the default for an unset field.
	/// </summary>
	public enum CustomerPaymentProfileType
	{
		Individual,
		Business
	};

	public enum CustomerPaymentProfileBankAccountType
	{
		Checking,
		Savings,
		BusinessChecking
	}

	/// <summary>
	/// AuthCaptureTransaction is 0 and therefore the default, and RefundTransaction is 1.
	/// </summary>
	public enum TransactionType
	{
		AuthCaptureTransaction,
		RefundTransaction
	}
}
