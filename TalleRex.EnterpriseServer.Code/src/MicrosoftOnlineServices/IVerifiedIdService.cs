/*
 * Declares Verified ID issuance and presentation flows per organization account: create a request
 * and read its status. Each flow has a callback that receives state, an API key and a request
 * status. The presentation callback also passes a nullable match confidence score.
 */
using System;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public interface IVerifiedIdService
    {
        VerifiedIdCredentialInfo CreateIssuanceRequest(int itemId, int accountId);
        VerifiedIdCredentialInfo GetStatus(int itemId, int accountId);
        void Reset(int itemId, int accountId);
        bool IsConfigured(int itemId);
        void HandleCallback(string state, string apiKey, string requestStatus);
        VerifiedIdPresentationInfo CreatePresentationRequest(int itemId, int accountId, Guid accessTokenId);
        VerifiedIdPresentationInfo GetPresentationStatus(int itemId, int accountId);
        void HandlePresentationCallback(string state, string apiKey, string requestStatus, double? matchConfidenceScore);
    }
}
