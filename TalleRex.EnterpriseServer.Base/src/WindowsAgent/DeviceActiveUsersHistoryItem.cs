/*
 * Records a login date and an optional, nullable logout date.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DeviceActiveUsersHistoryItem
{
	public DateTime LoginDate { get; set; }

    public DateTime? LogoutDate { get; set; }
}
