/*
 * Result wrapper whose value is a service principal credential; it adds no members.
 */
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {
    public class O365ApiClientCredentialResult : ValueResultObject<MsolServicePrincipalCredential> {
    }
}
