using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.Intune.Configs.WinApp;

namespace TalleRex.Providers.Base.Intune.Configs;

/// <summary>
/// Class used to create a Windows store intune app
/// </summary>
public class IntuneWinStoreConfig : IIntuneAppConfig
{
    /// <summary>
    /// The store app is created as a winget app, so it is found by package identifier rather than
    /// by installer URL.
    /// </summary>
    public string ODataType => "#microsoft.graph.winGetApp";

    public IntuneAppOs Os => IntuneAppOs.Win;

    public IntuneAppType Type => IntuneAppType.WinStore;

    /// <summary>
    /// The install behavior for the app, user or system.
    /// Default SYSTEM
    /// </summary>
    public RunAsAccount InstallBehavior { get; set; }

    /// <summary>
    /// The manifest hash for the application, determined by
    /// a call to the winstore catalog api
    /// </summary>
    public string ManifestHash { get; set; } = null!;

    /// <summary>
    /// The identifier of the application -- this will typically
    /// be a XXXXX.AppName with a unique XXXXX, for AppName can
    /// be found on the app page
    ///
    /// NOTE:  Private app deployment (only answer for a specific
    /// org) requires a partner consent fromMicrosoft.
    /// https://learn.microsoft.com/en-us/windows/win32/api/wingetcatalog/nf-wingetcatalog-wingetgetpackagebypackageidentifier
    /// </summary>
    public string PackageIdentifier { get; set; } = null!;
}
