using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// A member together with the ticket ids that measure their workload.
/// </summary>
public class ConnectWiseSystemMember
{
    public string Identifier { get; set; }

    public string Email { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public IList<int> OpenedTicketsIds { get; set; }

    /// <summary>
    /// Tickets scheduled within 48 hours are kept apart from those scheduled further out.
    /// </summary>
    public IList<int> Scheduled48hTicketsIds { get; set; }

    public IList<int> ScheduledOver48hTicketsIds { get; set; }

    public IList<int> ResolvedTicketsIds { get; set; }

    public int SlaScore { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Nullable because not every member is linked to an account.
    /// </summary>
    public int? AccountId { get; set; }

    /// <summary>
    /// Member utilization rate (e.g. calculated from calendar)
    /// </summary>
    public string UtilizationRate { get; set; }

    /// <summary>
    /// Indicates if calendar sync is enabled
    /// </summary>
    public bool CalendarSyncEnabled { get; set; }

    /// <summary>
    /// Direction: 1 = SalesAppointmentsToCompanyCalendar, 0 = None, 3 = DispatchAppointmentsToCompanyCalendar
    /// </summary>
    public int? CalendarSyncDirectionId { get; set; }

    /// <summary>
    /// Direction: SalesAppointmentsToCompanyCalendar, None, DispatchAppointmentsToCompanyCalendar
    /// </summary>
    public string CalendarSyncDirectionName { get; set; }

    /// <summary>
    /// Office 365 user ID from the O365 list (stable across tenant/connection changes)
    /// </summary>
    public string Office365UserId { get; set; }

    /// <summary>
    /// Office 365 mailbox email for booking personal/later
    /// </summary>
    public string Office365Mailbox { get; set; }
}
