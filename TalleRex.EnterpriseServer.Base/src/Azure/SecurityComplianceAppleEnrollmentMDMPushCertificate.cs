using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Apple MDM push certificate state together with its compliance status.
    /// </summary>
    public class SecurityComplianceAppleEnrollmentMDMPushCertificate
    {
        public IntuneApplePushNotificationCertificateStatusEnum Status { get; set; }

        /// <summary>
        /// Days remaining until ExpirationDate, as supplied by the populating code.
        /// </summary>
        public int DaysUntilExpiration { get; set; }

        /// <summary>
        /// Last time this certificate was updated.
        /// </summary>
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// The date and time (UTC) when the certificate will expire.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// The string name of the Apple ID used when generating the certificate signing request (CSR). The Apple ID will be a corporate account, not a personal account.
        /// </summary>
        public string AppleId { get; set; }

        /// <summary>
        /// The MDM push certificate’s subject ID.
        ///
        /// Read-only.
        /// </summary>
        public string SubjectId { get; set; }

        /// <summary>
        /// The MDM push certificate’s hex serial number.
        ///
        /// Read-only.
        /// </summary>
        public string SerialNumber { get; set; }


        public SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum SecurityComplianceStatus { get; set; }
    }
}
