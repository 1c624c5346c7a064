/*
 * One page of Skype Online users together with the total record count across all pages.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    [AutoDataContract]
    public class SkypeOnlineUsersPaged
    {
        public int RecordsCount { get; set; }
        public SkypeOnlineUser[] PageUsers { get; set; }
    }
}
