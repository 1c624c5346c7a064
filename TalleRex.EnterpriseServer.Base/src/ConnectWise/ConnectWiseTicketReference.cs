/*
 * Holds a ticket's integer Id and its Summary string, with no logic.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseTicketReference
{
    public int Id { get; set; }

    public string Summary { get; set; }
}
