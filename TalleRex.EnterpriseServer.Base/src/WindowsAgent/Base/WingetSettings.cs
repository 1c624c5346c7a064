/*
 * winget options: an optional task schedule, reboot and restart-notification flags, a block list
 * of strings and user-context flags.
 */
using System.Collections.Generic;

#nullable enable

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class WingetSettings
{
    public TaskSchedule? TaskSchedule { get; set; }

    public bool AutoRebootWithLoggedUsers { get; set; }

    public bool ShowRestartNotification { get; set; }

    /// <summary>
    /// May be null or empty; both are kept as given.
    /// </summary>
    public IEnumerable<string>? BlockList { get; set; }

    public bool RunUnderUserContext { get; set; }

    public bool RunUserContextOnlyUnderAdministrator { get; set; }
}
