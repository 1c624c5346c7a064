using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The Microsoft Customer Agreement calls TalleRex.EnterpriseServer.Code's MicrosoftCloudAgreementController makes beyond the agent's
    /// CreateCustomerAgreement. The server agent (TalleRex.Server) serves no enhanced-attestation endpoint, so the two attestation
    /// calls fail the way this proxy reports an agent failure; the agreement with an attestation id goes to the agent's
    /// CreateCustomerAgreement, the id added to its body.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public Guid CreateEnhancedAttestation(string country, string language, string companyName, string firstName, string lastName, string email, string phoneNumber)
        {
            throw new Exception("The server agent has no enhanced attestation endpoint (CreateEnhancedAttestation).");
        }

        public string GetEnhancedAttestationStatus(Guid attestationId)
        {
            throw new Exception("The server agent has no enhanced attestation endpoint (GetEnhancedAttestationStatus).");
        }

        public void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc, Guid? attestationId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.CreateCustomerAgreement, new { customerId, firstName, lastName, email, phoneNumber, dateAgreedUtc, attestationId }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }
    }
}
