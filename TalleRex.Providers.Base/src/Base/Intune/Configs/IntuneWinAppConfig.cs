using System;
using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.Intune.Configs.WinApp;

namespace TalleRex.Providers.Base.Intune.Configs;

/// <summary>
/// Class used to manage and create win32 LOB intune apps
/// </summary>
public class IntuneWinAppConfig : IIntuneAppConfig
{
    /// <summary>
    /// Graph type tag for win32 line-of-business apps. Unlike the Microsoft 365 config, this class
    /// has no DataContract, so its members are not marked for data contract serialization.
    /// </summary>
    public string ODataType => "#microsoft.graph.win32LobApp";

    public IntuneAppOs Os => IntuneAppOs.Win;

    public IntuneAppType Type => IntuneAppType.WinApp;

    /// <summary>
    /// Show as the query name for getting data through
    /// WMI reg query
    /// </summary>
    public string? NameInRegistry { get; set; }

    /// <summary>
    /// TRUE if the version match should use equals
    /// instead of LessThan in Intune, passing false
    /// allows Intune to match future versions that are
    /// released later on
    /// </summary>
    public bool IsStrictEquals { get; set; }

    /// <summary>
    /// Version of the application, used to trigger new
    /// installs of the app if the version number changes
    /// </summary>
    public string Version { get; set; } = null!;

    /// <summary>
    /// URL for the publicly accessible app installer
    /// </summary>
    public string InstallerUrl { get; set; } = null!;

    /// <summary>
    /// TRUE if the installation is using MSI, false otherwise
    /// </summary>
    public bool IsInstallerMsi { get; set; }

    /// <summary>
    /// Whether the app is uninstalled before an updated version is installed.
    /// </summary>
    public bool UninstallOnUpdate { get; set; }

    /// <summary>
    /// Whether users may uninstall the app themselves from the Company Portal.
    /// </summary>
    public bool AllowCompanyPortalUninstall { get; set; }

    /// <summary>
    /// Defaults to "/quiet" so the installer runs with no prompts. An empty string passes no
    /// arguments.
    /// </summary>
    public string InstallerArgs { get; set; } = "/quiet";

    public RunAsAccount InstallBehavior { get; set; }

    public DeviceRestartBehavior RestartBehavior { get; set; }

    public WindowsArchitecture WindowsArchitecture { get; set; }

    public MinimumSupportedWindowsRelease MinimumSupportedWindowsRelease { get; set; }

    /// <summary>
    /// Requirement values. A zero here leaves that requirement at its default value of 0.
    /// </summary>
    public int RequireDiskSpaceMb { get; set; }

    public int RequireRamMb { get; set; }

    public int RequireCpuNum { get; set; }

    public int RequireCpuMhz { get; set; }

    /// <summary>
    /// Install timeout in minutes. Defaults to 60.
    /// </summary>
    public int InstallMinutes { get; set; } = 60;

    /// <summary>
    /// TRUE if we should check the version against the registry
    /// and uninstall if it's not there
    /// </summary>
    public bool UpdateOnVersionChange { get; set; }
}
