using System;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline
{
    /// <summary>
    /// esMicrosoftOnlineServices/GetSkypeOnlineUsersPaged's answer: declared by no folder, written from the portal's
    /// SkypeOnlineHelper, which reads Value.RecordsCount and Value.PageUsers.
    /// </summary>
    [Serializable]
    public class SkypeOnlineUsersPagedResult : ValueResultObject<SkypeOnlineUsersPaged>
    {
    }
}
