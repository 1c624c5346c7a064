/*
 * Credit or debit letter; C is 0, the default, and D is 1.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    public enum DebitCreditIndicator
    {
        C, // Credit
        D // Debit
    }
}
