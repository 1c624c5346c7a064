namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// A ConnectWise member with the check-in state of the period asked for (TalleRex.EnterpriseServer's
/// esConnectWise/GetSystemMembersWithCheckInDetails builds it; the check-in service gives the last three).
/// </summary>
public class ConnectWiseSystemMemberWithCheckInDetails
{
    public string Identifier { get; set; }

    public string Email { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string CheckInStatus { get; set; }

    public string LunchTime { get; set; }

    public string[] Tickets { get; set; }
}
