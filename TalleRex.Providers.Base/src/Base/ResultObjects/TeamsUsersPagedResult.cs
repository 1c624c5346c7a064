using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;

namespace TalleRex.Providers.Base.ResultObjects
{
    /// <summary>
    /// A page of Teams users, or the errors that stopped the read.
    /// </summary>
    [Serializable]
    public class TeamsUsersPagedResult : ValueResultObject<TeamsUsersPaged>
    {
    }
}
