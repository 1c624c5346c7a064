/*
 * Exposes anonymous HTTP POST endpoints that outside parties reach with link codes, acceptance ids
 * or callback state instead of a signed-in session. Each action passes its arguments unchanged to
 * one of five injected services and returns that service's result as is. This class does no
 * checking of its own and keeps no state beyond the injected references. It enforces no call order
 * either, so flows such as creating an attestation, polling its status and finalizing it rely on
 * the caller and the services.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// AllowAnonymous lets requests past ASP.NET Core authorization without authentication. The
    /// route template builds each URL from the controller name minus its Controller suffix plus the
    /// method name, for example esMicrosoftOnlineServicesOpen/GetConsentApprovalByLink, so renaming
    /// a method changes its URL.
    /// </summary>
    [AllowAnonymous]
    [Route("[controller]/[action]")]
    public class esMicrosoftOnlineServicesOpenController : ControllerBase
    {
        /// <summary>
        /// These references are set once by dependency injection in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly IMicrosoftCloudAgreementController _microsoftCloudAgreementController;
        private readonly IAzureAppConsentApprovalController _azureAppConsentApprovalController;
        private readonly IVerifiedIdService _verifiedIdService;
        private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
        private readonly TalleRex.EnterpriseServer.Code.Servers.IServerController _serverController;

        public esMicrosoftOnlineServicesOpenController(IMicrosoftCloudAgreementController microsoftCloudAgreementController, IAzureAppConsentApprovalController azureAppConsentApprovalController, IVerifiedIdService verifiedIdService, IMicrosoftOnlineServicesController microsoftOnlineServicesController,
            TalleRex.EnterpriseServer.Code.Servers.IServerController serverController)
        {
            _serverController = serverController;
            _microsoftCloudAgreementController = microsoftCloudAgreementController;
            _azureAppConsentApprovalController = azureAppConsentApprovalController;
            _verifiedIdService = verifiedIdService;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
        }

        /// <summary>The page a domain's access link opens (the link's token is its id).</summary>
        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public byte[] PressDomainAccessTokenLink(Guid id)
        {
            // If the service returns null, ASP.NET Core answers with 204 No Content rather than an
            // empty body.
            return _serverController.PressDomainAccessTokenLink(id);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public Task<AzureAppConsentApprovalRequestInfo> GetConsentApprovalByLink(string linkCode, string ipAddress)
        {
            // The task is returned without await, so the framework awaits it. The ipAddress value
            // comes from the request parameters the caller sends, not from the connection.
            return _azureAppConsentApprovalController.GetApprovalRequestByLink(linkCode, ipAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public string DecideConsentByLink(string linkCode, bool approve, string comment, string ipAddress)
        {
            // The approve flag and comment go straight to the service, and its string result
            // becomes the response body.
            return _azureAppConsentApprovalController.DecideByLink(linkCode, approve, comment, ipAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public void VerifiedIdCallback(string state, string apiKey, string requestStatus)
        {
            // The action returns nothing, so the caller gets an empty success response unless the
            // service throws.
            _verifiedIdService.HandleCallback(state, apiKey, requestStatus);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public void VerifiedIdPresentationCallback(string state, string apiKey, string requestStatus, double? matchConfidenceScore)
        {
            // When the caller sends no score, matchConfidenceScore arrives as null and is passed
            // on that way.
            _verifiedIdService.HandlePresentationCallback(state, apiKey, requestStatus, matchConfidenceScore);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public byte[] GetMSCloudAgreementForm(string acceptanceId)
        {
            return _microsoftCloudAgreementController.GetMSCloudAgreementForm(acceptanceId);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public CloudAgreementModel GetMSCloudAgreementModel(string acceptanceId)
        {
            return _microsoftCloudAgreementController.GetMSCloudAgreementModel(acceptanceId);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public CloudAgreementModel GetMSCloudAgreementModelByCode(string linkCode)
        {
            return _microsoftCloudAgreementController.GetMSCloudAgreementModelByCode(linkCode);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public byte[] GetCloudAgreementPdf(string id)
        {
            // The first argument is always 0 from this endpoint, and only id varies between calls.
            return _microsoftCloudAgreementController.GetCloudAgreementPdf(0, id);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
        {
            // The acceptance object is bound from the request body and handed over whole. The
            // returned bytes are the response.
            return _microsoftCloudAgreementController.AcceptCloudAgreement(acceptance);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public Guid CreateEnhancedAttestation(string acceptanceId, string firstName, string lastName, string email, string phoneNumber)
        {
            // The returned Guid is whatever the service creates, and nothing here stores it.
            return _microsoftCloudAgreementController.CreateEnhancedAttestation(acceptanceId, firstName, lastName, email, phoneNumber);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public string GetEnhancedAttestationStatus(string acceptanceId)
        {
            // The status can be polled repeatedly with the same acceptanceId, since this action
            // changes nothing itself.
            return _microsoftCloudAgreementController.GetEnhancedAttestationStatus(acceptanceId);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public byte[] FinalizeEnhancedAttestation(CloudAgreementAcceptance acceptance)
        {
            // It takes the same acceptance shape as AcceptCloudAgreement but goes to the
            // attestation finalizing path.
            return _microsoftCloudAgreementController.FinalizeEnhancedAttestation(acceptance);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public string GetEDiscoverySearchResultFileName(string linkCode, string ipAddress)
        {
            return _microsoftOnlineServicesController.GetEDiscoverySearchResultFileName(linkCode, ipAddress);
        }

        [HttpPost]
        [PeerRolesSecurity.AnonymousAccess]
        public byte[] GetEDiscoverySearchResultChunk(string linkCode, string ipAddress, long offset, int length)
        {
            // The offset is a long, so positions past int.MaxValue (about 2.1 billion bytes) can
            // be addressed. A client reading 1048576-byte chunks calls with offsets 0, 1048576,
            // 2097152 and so on.
            return _microsoftOnlineServicesController.GetEDiscoverySearchResultChunk(linkCode, ipAddress, offset, length);
        }
    }
}
