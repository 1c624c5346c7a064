/*
 * Adapter connection kinds, numbered implicitly 0 to 3; Unknown is the default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

public enum NetworkAdapterConnectionTypeEnum
{
    Unknown,
    Wired,
    Wifi,
    Virtual
}
