/*
 * Single-letter account codes; ToString gives the letter itself.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    public enum BankAccountType
    {
        D, // Checking
        S // Savings
    }
}
