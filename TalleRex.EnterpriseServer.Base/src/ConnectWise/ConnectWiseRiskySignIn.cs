/*
 * Links an ItemId, a TicketId and a RiskySignInId string, with a CreatedDate.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseRiskySignIn
{
    public int Id { get; set; }

    public int ItemId { get; set; }

    public int TicketId { get; set; }

    public string RiskySignInId { get; set; }

    public DateTime CreatedDate { get; set; }
}
