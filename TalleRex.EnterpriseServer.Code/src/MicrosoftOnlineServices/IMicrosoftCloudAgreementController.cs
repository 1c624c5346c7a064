/*
 * Declares cloud-agreement operations: building the agreement model by acceptance id or link code,
 * recording and resetting an organization's acceptance, producing PDF byte arrays, listing
 * organizations in a package that lack acceptance or are overdue on it, sending messages and
 * reports, and an enhanced attestation flow.
 */
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public interface IMicrosoftCloudAgreementController
{
    byte[] GetMSCloudAgreementForm(string acceptanceId);
    CloudAgreementModel GetMSCloudAgreementModel(string acceptanceId);
    CloudAgreementModel GetMSCloudAgreementModelByCode(string linkCode);
    CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId);
    void RestoreAgreementAcceptanceInDatabase(int itemId);
    /// <summary>
    /// Keyed by user id rather than item id, and forgeryId defaults to null, so callers may omit
    /// it.
    /// </summary>
    byte[] GetCloudAgreementPdf(int userId, string forgeryId = null);
    byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance);
    void ResetCloudAgreementAcceptance(int itemId);
    int[] GetOrganizationsWithoutCloudAgreementAcceptance(int packageId);
    int[] GetOrganizationsWithOverdueCloudAgreementAcceptance(int packageId);
    bool CheckCustomerAgreementsExistanse(int itemId);
    void ClearAcceptance(int itemId);
    void SendMSCloudAgreementMessage(int itemId, string webPortalAddress, string email = null);
    void SendMSCloudAgreementReport(UserInfo user, int[] orgItemIdsWithoutCloudAgreement, int[] orgItemIdsWithOverdueCloudAgreement, string email);

    // Enhanced Attestation methods
    Guid CreateEnhancedAttestation(string acceptanceId, string firstName, string lastName, string email, string phoneNumber);
    /// <summary>
    /// Returns the status as a string, keyed by the same acceptance id that
    /// CreateEnhancedAttestation takes.
    /// </summary>
    string GetEnhancedAttestationStatus(string acceptanceId);
    byte[] FinalizeEnhancedAttestation(CloudAgreementAcceptance acceptance);
}
