/*
 * Whether a payment profile belongs to an individual (0) or a business (1).
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients
{
    public enum CustomerPaymentProfileType
    {
        Individual = 0,
        Business = 1
    }
}
