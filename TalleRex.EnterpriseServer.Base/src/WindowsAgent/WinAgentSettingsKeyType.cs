/*
 * Settings key kinds with implicit values 0 to 6: Bool is 0, Int 5, Text 6.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public enum WinAgentSettingsKeyType
{
    Bool,
    Security,
    Other,
    Application,
    Intune,
    // Named by TalleRex.EnterpriseServer.Code's WinAgentSettingsAiEdits.
    Int,
    Text
}
