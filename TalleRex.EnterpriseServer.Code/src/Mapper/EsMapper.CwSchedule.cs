using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.Mapper;

// ConnectWise schedule entry <-> CwScheduleEntry, the members both sides have. Written by hand:
// cw_scheduleEntry.To.cs (pending) declares the same two maps as Mapperly maps of a CwScheduleEntry with
// ~70 more members; when that file is taken in, these two go.
public static partial class EsMapper
{
    public static CwScheduleEntry? ToCwScheduleEntry(this ScheduleEntry? source)
    {
        if (source == null) return null;
        return new CwScheduleEntry
        {
            Id = source.Id,
            Name = source.Name,
            Member = source.Member == null ? null : new ConnectWiseMemberReference
            {
                Id = source.Member.Id ?? 0,
                Identifier = source.Member.Identifier,
                Name = source.Member.Name,
            },
            DateStart = source.DateStart,
            DateEnd = source.DateEnd,
            Status = source.Status == null ? null : new CwScheduleStatusReference { Id = source.Status.Id, Name = source.Status.Name },
            Type = source.Type == null ? null : new CwScheduleTypeReference { Id = source.Type.Id, Identifier = source.Type.Identifier },
            Hours = source.Hours,
        };
    }

    public static ScheduleEntry? ToScheduleEntry(this CwScheduleEntry? source)
    {
        if (source == null) return null;
        return new ScheduleEntry
        {
            Id = source.Id,
            Name = source.Name,
            Member = source.Member == null ? null : new MemberReference
            {
                Id = source.Member.Id,
                Identifier = source.Member.Identifier,
                Name = source.Member.Name,
            },
            DateStart = source.DateStart,
            DateEnd = source.DateEnd,
            Status = source.Status == null ? null : new ScheduleStatusReference { Id = source.Status.Id, Name = source.Status.Name },
            Type = source.Type == null ? null : new ScheduleTypeReference { Id = source.Type.Id, Identifier = source.Type.Identifier },
            Hours = source.Hours,
        };
    }
}
