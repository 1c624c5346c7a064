/*
 * One connection event: a device id kept as a string, an operation type and timestamp.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DeviceConnectionEvent
{
    public string DeviceId { get; set; }
    public string OperationType { get; set; }
    public DateTime OperationTimestamp { get; set; }
}
