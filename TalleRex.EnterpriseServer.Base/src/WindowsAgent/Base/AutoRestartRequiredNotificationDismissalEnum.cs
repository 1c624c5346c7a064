/*
 * Restart notification dismissal kinds, each with Description text; Undefined is 0, the default.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public enum AutoRestartRequiredNotificationDismissalEnum
{
    [Description("Undefined")]
    Undefined = 0,
    [Description("Auto")]
    Auto = 1,
    [Description("User Action")]
    UserAction = 2
}
