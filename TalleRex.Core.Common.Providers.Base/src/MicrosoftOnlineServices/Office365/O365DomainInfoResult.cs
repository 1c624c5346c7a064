/*
 * Result object whose value is one O365DomainInfo.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365DomainInfoResult : ValueResultObject<O365DomainInfo>
    {
    }
}
