/*
 * Links an ItemId and a TicketId to a WindowsDefenderRecommendationId string, with a CreatedDate.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseSecurityRecommendation
{
    public int Id { get; set; }

    public int ItemId { get; set; }

    public int TicketId { get; set; }

    public string WindowsDefenderRecommendationId { get; set; }

    public DateTime CreatedDate { get; set; }
}
