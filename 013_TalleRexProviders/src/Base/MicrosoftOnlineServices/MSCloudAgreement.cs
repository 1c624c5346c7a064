// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/MicrosoftOnlineServices/MSCloudAgreement.cs), the older copy of these contracts, under the namespace its callers here use.
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// DateAgreedUtc is expected in UTC; nothing here converts it.
    /// </summary>
    public class MSCloudAgreement
    {
        public DateTime DateAgreedUtc { get; set; }
        public string TemplateId { get; set; }
        public AgreementContact Contact { get; set; }
    }
}
