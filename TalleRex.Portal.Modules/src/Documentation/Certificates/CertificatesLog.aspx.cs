/*
 * Points the certificate log data table at the CertificatesLog API for the current LinkedItemId,
 * then shows any message from CheckAvailableAccess.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using System;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesLog : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Assigned before the access check, so the URL is set even when access is denied.
            CertificatesLogDataTable.ApiUrl = $"/api/CertificatesLog/GetCertificatesLogPage?CertificateId={LinkedItemId}";

            var availabilityMessage = CheckAvailableAccess();

            if (!String.IsNullOrEmpty(availabilityMessage))
            {
                messageBox.ShowErrorMessage(availabilityMessage);
                return;
            }
        }
    }
}
