/*
 * Holds schedule entry data: an id and name, a non-nullable offset, optional start and end times,
 * nullable owner and done flags, and member and type identifier strings.
 */
using System;
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseScheduleEntry
{
    public int Id { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// ConnectWise Date and time Offset
    /// </summary>
    public DateTimeOffset ScheduleTimeOffset { get; set; }

    public string MemberIdentifier { get; set; }

    public DateTimeOffset? DateStart { get; set; }

    public DateTimeOffset? DateEnd { get; set; }

    public bool? OwnerFlag { get; set; }

    public bool? DoneFlag { get; set; }

    public string TypeIdentifier { get; set; }
}
