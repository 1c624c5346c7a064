using System;

// Verified ID issuance settings and claims, with the members the enterprise server sets.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId
{
    [Serializable]
    public class VerifiedIdIssuerConfig
    {
        public string TenantId { get; set; }

        public string ClientId { get; set; }

        [Common.SecretField]
        public string ClientSecret { get; set; }

        public string IssuerDid { get; set; }

        public string CredentialType { get; set; }

        public string ManifestUrl { get; set; }

        public string CallbackUrl { get; set; }

        public string PresentationCallbackUrl { get; set; }

        public bool DisableFaceCheck { get; set; }
    }

    [Serializable]
    public class VerifiedIdClaims
    {
        public string GivenName { get; set; }

        public string FamilyName { get; set; }

        public string DisplayName { get; set; }

        public string PhotoBase64Url { get; set; }
    }
}
