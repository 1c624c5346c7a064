/*
 * Builds the admin mail model for Let's Encrypt renewals by pairing the recipient with the
 * certificate-and-status sequence. The sequence is assigned as given, with no copy or filtering.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class LetsEncryptRenewalAdminNotificationLetterExtesion
    {
        public static LetsEncryptRenewalAdminNotificationLetter GetModel(UserInfo user,
            IEnumerable<CertificateAndStatus> certificateAndStatuses)
        {
            return new LetsEncryptRenewalAdminNotificationLetter
            {
                User = user,
                Certificates = certificateAndStatuses
            };
        }
    }
}
