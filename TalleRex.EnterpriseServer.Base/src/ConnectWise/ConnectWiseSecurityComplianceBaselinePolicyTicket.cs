/*
 * Ties an item and a ticket to a SecurityComplianceBaselinePolicySetting, with a closed flag and
 * created and updated times. It holds data only.
 */
using System;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseSecurityComplianceBaselinePolicyTicket
{
    public int Id { get; set; }

    public int ItemId { get; set; }

    public int TicketId { get; set; }

    public SecurityComplianceBaselinePolicySetting SettingId { get; set; }

    public bool IsTicketClosed { get; set; }

    public DateTime CreatedDate { get; set; }

    public DateTime UpdatedDate { get; set; }
}
