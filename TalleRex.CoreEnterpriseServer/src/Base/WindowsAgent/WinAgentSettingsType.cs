/*
 * Agent settings kinds, where Default sits at 99, apart from 0–2.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum WinAgentSettingsType
    {
        Workstation = 0,
        Server = 1,
        Custom =2,
        Default = 99,
    }
}
