/*
 * Result object whose value is one O365Profile.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class ProfileResult : ValueResultObject<O365Profile>
    {
    }
}
