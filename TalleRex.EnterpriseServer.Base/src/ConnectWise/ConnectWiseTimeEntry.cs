using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// A time entry read from the ticketing system, with references to its company, member, ticket and
/// project.
/// </summary>
public sealed class ConnectWiseTimeEntry
{
    public int Id { get; set; }

    public ConnectWiseCompanyReference Company { get; set; }

    public ConnectWiseMemberReference Member { get; set; }

    public ConnectWiseWorkTypeReference WorkType { get; set; }

    public ConnectWiseWorkRoleReference WorkRole { get; set; }

    public DateTimeOffset TimeStart { get; set; }

    public DateTimeOffset TimeEnd { get; set; }

    /// <summary>
    /// Duration in hours
    /// </summary>
    public double? HoursBilled { get; set; }

    /// <summary>
    /// Nullable actual hours
    /// </summary>
    public double? ActualHours { get; set; }

    /// <summary>
    /// Shared note (visible to client)
    /// </summary>
    public string Notes { get; set; }

    public string InternalNotes { get; set; }

    /// <summary>
    /// Parsed from "Billable" / "DoNotBill" / "NoCharge"
    /// </summary>
    public ConnectWiseTimeEntryStatus? Status { get; set; }

    public ConnectWiseTicketReference Ticket { get; set; }

    public ConnectWiseProjectReference Project { get; set; }

    public string EnteredBy { get; set; }

    public DateTimeOffset DateEntered { get; set; }
}
