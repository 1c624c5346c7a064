using System;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// A page of an organization's OCS users (esOCS/GetOCSUsersPaged's answer inside its result); the
    /// portal's OCSHelper reads Value.PageUsers, as LyncUsersPaged for the Lync users.
    /// </summary>
    [Serializable]
    public class OCSUsersPaged
    {
        public OCSUser[] PageUsers { get; set; }
    }

    [Serializable]
    public class OCSUsersPagedResult : ValueResultObject<OCSUsersPaged>
    {
    }
}
