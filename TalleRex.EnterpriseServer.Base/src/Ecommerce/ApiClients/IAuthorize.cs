/*
 * Payment gateway client calls for customer profiles, their payment profiles and transactions.
 * Create calls return a string id, which the update, delete, get and transaction calls take.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    public interface IAuthorize
    {
        bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment);

        string CreateCustomerProfile(CustomerProfile customerProfile);

        void UpdateCustomerProfile(CustomerProfile customerProfile);

        void DeleteCustomerProfile(string id);

        CustomerProfile[] GetCustomerProfiles(string[] excludeIds);

        CustomerProfile GetCustomerProfile(string id);

        void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId);

        void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile);

        string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile);

        /// <summary>
        /// Takes a customer profile id and returns a transaction id, the kind GetTransactionDetails
        /// looks up.
        /// </summary>
        string CreateTransaction(string customerProfileId, Transaction transaction);

        TransactionDetails GetTransactionDetails(string id);
    }
}
