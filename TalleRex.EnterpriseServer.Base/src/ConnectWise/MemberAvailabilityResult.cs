using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// Members who can take work, plus each excluded member with the reason they were left out.
/// </summary>
public class MemberAvailabilityResult
{
    public List<string> AvailableMemberIds { get; set; }

    /// <summary>
    /// Key = MemberId, Value = reason for exclusion
    /// </summary>
    public Dictionary<string, string> ExcludedMembers { get; set; }
}
