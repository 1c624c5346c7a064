/*
 * One row pairing an app name with a group's id, name and risk level.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// App-to-group membership row.
/// </summary>
public class DeviceAppGroupAppInfo
{
    public string AppName { get; set; }
    public int GroupId { get; set; }
    public string GroupName { get; set; }
    public int RiskLevel { get; set; }
}
