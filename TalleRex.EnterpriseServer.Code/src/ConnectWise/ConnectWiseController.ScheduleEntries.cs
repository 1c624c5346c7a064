using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

public partial class ConnectWiseController
{
    /// <summary>
    /// A timed schedule entry on the member's calendar (PtoService books each approved PTO day): from registerOn for
    /// the given seconds, named by the note; added through AddSchedule, so overlaps are refused as there.
    /// </summary>
    public Task<CwScheduleEntry> CreateCwScheduleEntry(string member, DateTimeOffset registerOn, int seconds, string note = null)
    {
        return AddSchedule(new CwScheduleEntry
        {
            Name = note,
            Member = new ConnectWiseMemberReference { Identifier = member },
            DateStart = registerOn,
            DateEnd = registerOn.AddSeconds(seconds)
        }, false);
    }
}
