/*
 * Declares cloud agreement handling: retrieving the agreement form and PDF, recording, resetting,
 * restoring and clearing acceptance per organization item, finding organizations in a package
 * without acceptance, and sending agreement messages and reports.
 */
using TalleRex.CoreEnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer
{
    public interface IMicrosoftCloudAgreementController
    {
        byte[] GetMSCloudAgreementForm(string acceptanceId);
        CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId);
        void RestoreAgreementAcceptanceInDatabase(int itemId);
        /// <summary>
        /// forgeryId defaults to null, so callers may omit it.
        /// </summary>
        byte[] GetCloudAgreementPdf(int userId, string forgeryId = null);
        /// <summary>
        /// Takes an acceptance record and returns bytes rather than a status code.
        /// </summary>
        byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance);
        void ResetCloudAgreementAcceptance(int itemId);
        /// <summary>
        /// Returns ids as a plain int array. That array matches the itemIds parameter of
        /// SendMSCloudAgreementReport.
        /// </summary>
        int[] GetOrganizationsWithoutCloudAgreementAcceptance(int packageId);
        bool CheckCustomerAgreementsExistanse(int itemId);
        void ClearAcceptance(int itemId);
        /// <summary>
        /// email defaults to null, so callers may omit it.
        /// </summary>
        void SendMSCloudAgreementMessage(int itemId, string webPortalUrl, string email = null);
        void SendMSCloudAgreementReport(CoreEnterpriseServer.UserInfo user, int[] itemIds, string email);
    }
}
