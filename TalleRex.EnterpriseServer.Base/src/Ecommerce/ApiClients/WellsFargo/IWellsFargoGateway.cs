/*
 * Gateway client: checks credentials against an environment, originates an ACH payment, then looks
 * up its status by payment id.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    public interface IWellsFargoGateway {
        WellsFargoResultObject HelloWellsFargo(WellsFargoCredentials credentials, WellsFargoEnvironment environment);

        WellsFargoResultObject OriginateACHPayment(ACHPayment payment);
        ACHPaymentStatusResult CheckACHPaymentStatus(string paymentId);
    }
}
