/*
 * Result object whose value is a list of O365Contract entries.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365ContractsResult : ValueResultObject<List<O365Contract>>
    {
    }
}
