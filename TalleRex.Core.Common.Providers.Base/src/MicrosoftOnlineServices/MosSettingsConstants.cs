/*
 * Names the string keys under which Microsoft Online settings are read and stored, as public
 * constants. Current keys mostly carry the Msol prefix, while members marked Obsolete keep older
 * unprefixed keys, so any remaining reference still compiles but draws a warning. Each constant's
 * value is the stored key text, which in several cases differs from the member name.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices
{
    public class MosSettingsConstants
    {
        /// <summary>
        /// System.Obsolete with no message and no error flag only warns at compile time; this holds
        /// for every Obsolete member in the class.
        /// </summary>
        [System.Obsolete]
        public const string ApiBaseUrl = "ApiBaseUrl";

        /// <summary>
        /// For these login and tenant keys the value is exactly the member name.
        /// </summary>
        public const string MsolResourceUrl = "MsolResourceUrl";
        public const string MsolMicrosoftLoginUrl = "MsolMicrosoftLoginUrl";
        public const string MsolDefaultDomain = "MsolDefaultDomain";
        public const string MsolClientIdNative = "MsolClientIdNative";

        public const string MsolPartnerUserName = "MsolPartnerUserName";
        public const string MsolAzureCurrency = "MsolAzureCurrency";
        public const string MsolAzureRegion = "MsolAzureRegion";
        public const string MsolUsePolicyProperties = "MsolUsePolicyProperties";

        /// <summary>
        /// Keys for document protection and three numbered label slots, each with Use, Id and Name
        /// keys; the third slot's Name key is defined further down.
        /// </summary>
        public const string MsolDirectoryForDocsProtection = "MsolDirectoryForDocsProtection";
        public const string MsolTenantAdminUserName = "MsolTenantAdminUserName";
        public const string MsolTenantAdminPassword = "MsolTenantAdminPassword";
        public const string MsolAipLabel1Use = "MsolAipLabel1Use";
        public const string MsolAipLabel1Id = "MsolAipLabel1Id";
        public const string MsolAipLabel1Name = "MsolAipLabel1Name";
        public const string MsolAipLabel2Use = "MsolAipLabel2Use";
        public const string MsolAipLabel2Id = "MsolAipLabel2Id";
        public const string MsolAipLabel2Name = "MsolAipLabel2Name";
        public const string MsolAipLabel3Use = "MsolAipLabel3Use";
        public const string MsolAipLabel3Id = "MsolAipLabel3Id";

        /// <summary>
        /// These two values drop the Msol prefix, so the stored keys are UseRefreshTokenForApiAuth
        /// and ApiAuthRefreshToken.
        /// </summary>
        public const string MsolUseRefreshTokenForApiAuth = "UseRefreshTokenForApiAuth";
        public const string MsolApiAuthRefreshToken = "ApiAuthRefreshToken";

        public const string MsolApplicationDisplayName = "MsolApplicationDisplayName";
        /// <summary>
        /// The stored key text is TalleRexApplicationClientSecret, not the member name.
        /// </summary>
        public const string MsolApplicationClientSecret = "TalleRexApplicationClientSecret";
        public const string MsolAipMsolService = "MsolAipMsolService";



        // obsolete

        [System.Obsolete]
        public const string ResourceUrl = "ResourceUrl";

        [System.Obsolete]
        public const string CommunicationApiUrl = "CommunicationApiUrl";

        [System.Obsolete]
        public const string MicrosoftLoginUrl = "MicrosoftLoginUrl";

        [System.Obsolete]
        public const string DefaultDomain = "DefaultDomain";

        [System.Obsolete]
        public const string ClientId = "ClientId";

        [System.Obsolete]
        public const string ClientSecret = "ClientSecret";

        [System.Obsolete]
        public const string ClientIdNative = "ClientIdNative";

        [System.Obsolete]
        public const string AccountId = "AccountId";

        [System.Obsolete]
        public const string Domain = "Domain";
        /// <summary>
        /// Not marked Obsolete despite its place among the legacy keys; it completes the third
        /// label slot begun above.
        /// </summary>
        public const string MsolAipLabel3Name = "MsolAipLabel3Name";

        [System.Obsolete]
        public const string PartnerUserName = "PartnerUserName";

        [System.Obsolete]
        public const string ResellerClientId = "ResellerClientId";

        [System.Obsolete]
        public const string ResellerClientSecret = "ResellerClientSecret";

        [System.Obsolete]
        public const string RegisterResellerClient = "RegisterResellerClient";

        /// <summary>
        /// These two values are lowercase and hyphenated, a different form from the setting keys in
        /// this class.
        /// </summary>
        public const string AddSubscriptionSuspension = "add-suspension";
        public const string RemoveSubscriptionSuspension = "remove-suspension";

        [System.Obsolete]
        public const string AzureCurrency = "AzureCurrency";

        [System.Obsolete]
        public const string AzureRegion = "AzureRegion";

        /// <summary>
        /// Both values differ from the member names: CSPartnerId has no Msol prefix, and the client
        /// id key uses the TalleRex prefix, as MsolApplicationClientSecret does.
        /// </summary>
        public const string MsolCSPartnerId = "CSPartnerId";
        public const string MsolApplicationClientId = "TalleRexApplicationClientId";

        // deprecated
        [System.Obsolete]
        public const string PartnerPassword = "PartnerPassword";
    }
}
