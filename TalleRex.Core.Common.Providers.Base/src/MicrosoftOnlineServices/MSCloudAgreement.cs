/*
 * Records when, in UTC, a cloud agreement was accepted, its template id and the contact.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices
{
    public class MSCloudAgreement
    {
        public DateTime DateAgreedUtc { get; set; }
        public string TemplateId { get; set; }
        public AgreementContact Contact { get; set; }
    }
}
