using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {
    /// <summary>Result wrapper for service principal name operations.</summary>
    public class MsolServicePrincipalNameResult : ValueResultObject<MsolServicePrincipalName> {
    }
}
