using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// Ties one risky user to the ticket raised for it within an item.
/// </summary>
public class ConnectWiseRiskyUser
{
    public int Id { get; set; }

    public int ItemId { get; set; }

    public int TicketId { get; set; }

    /// <summary>
    /// Guid of risky user in EntraID (this sets has a granularity of users)
    /// </summary>
    public Guid RiskyUserId { get; set; }

    public DateTime CreatedDate { get; set; }
}
