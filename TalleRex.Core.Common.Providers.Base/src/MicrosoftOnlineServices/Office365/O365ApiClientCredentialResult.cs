/*
 * Result object whose value is a single MsolServicePrincipalCredential.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365ApiClientCredentialResult : ValueResultObject<MsolServicePrincipalCredential>
    {
    }
}
