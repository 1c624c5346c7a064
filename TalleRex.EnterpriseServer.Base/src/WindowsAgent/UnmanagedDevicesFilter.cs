namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Consolidated last-seen window for the Unmanaged Devices report.
/// <c>All</c> carries no time filter.
/// </summary>
public enum UnmanagedDevicesFilter
{
    /// <summary>
    /// The suffixes give day windows of 45, 90, 180 and 365, the same windows as NoLoginFilter.
    /// </summary>
    All = 0,
    NoContact45 = 1,
    NoContact90 = 2,
    NoContact180 = 3,
    NoContact365 = 4,
}
