/*
 * Holds a device's disconnect time, an optional connect time, a ConnectionAlertsMins value and two
 * names.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DeviceConnectionAlertPending
{
    public int DeviceId { get; set; }

    public DateTime DisconnectedAt { get; set; }

    public DateTime? ConnectedAt { get; set; }

    public int ConnectionAlertsMins { get; set; }

    public string Name { get; set; }

    public string FriendlyName { get; set; }
}
