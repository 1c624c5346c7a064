/*
 * Bank account kind of a payment profile; Checking, 0, is the default.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    public enum CustomerPaymentProfileBankAccountType
    {
        Checking = 0,
        Savings = 1,
        BusinessChecking = 2
    }
}
