using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.Intune.Assignments;

/// <summary>
/// Records which groups to include in available or required states
/// for an intune app
/// </summary>
public class AppAssignment
{
    /// <summary>
    /// Null and empty lists both assign no specific groups. The All flags add every user or device
    /// on top of any listed groups.
    /// </summary>
    public List<Guid>? RequiredGroupIds { get; set; }

    public bool RequiredAllUsers { get; set; }

    public bool RequiredAllDevices { get; set; }

    /// <summary>
    /// There is no available-for-all-devices flag, so only users or groups can be offered the app.
    /// </summary>
    public List<Guid>? AvailableGroupIds { get; set; }

    public bool AvailableAllUsers { get; set; }
}
