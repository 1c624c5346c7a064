using System;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline
{
    /// <summary>
    /// esMicrosoftOnlineServices/GetSkypeOnlineUsersPaged's answer: the portal's
    /// SkypeOnlineHelper reads Value.RecordsCount and Value.PageUsers.
    /// </summary>
    [Serializable]
    public class SkypeOnlineUsersPagedResult : ValueResultObject<SkypeOnlineUsersPaged>
    {
    }
}
