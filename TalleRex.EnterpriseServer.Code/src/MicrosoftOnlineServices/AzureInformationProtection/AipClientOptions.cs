/*
 * Plain settable bag of strings for configuring the information-protection client: identifiers, a
 * client secret, a refresh token and a user name, with no defaults or validation of its own.
 */
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureInformationProtection
{
    /// <summary>
    /// Settings passed in to configure the information-protection client.
    /// </summary>
    public class AipClientOptions
    {
        public string ClientId { get; set; }
        public string AppName { get; set; }
        public string TenantId { get; set; }
        public string ClientSecret { get; set; }
        public string RefreshToken { get; set; }
        public string AipUserName { get; set; }
    }
}
