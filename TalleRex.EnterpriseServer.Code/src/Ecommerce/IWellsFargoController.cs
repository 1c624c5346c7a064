/*
 * Declares Wells Fargo ACH operations: testing credentials against an environment, originating a
 * payment for a user, and checking status for one payment id or, with no arguments, in bulk.
 */
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Code.Ecommerce;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    public interface IWellsFargoController
    {
        public WellsFargoResultObject HelloWellsFargo(WellsFargoCredentials credentials, WellsFargoEnvironment environment);

        public WellsFargoResultObject OriginateACHPayment(ACHPayment payment, int userId);

        public ACHPaymentStatusResult CheckACHPaymentStatus(string paymentId, int userId);

        public void CheckACHPaymentsStatus();
    }

}
