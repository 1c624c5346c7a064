using System;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.Intune.Base;
using TalleRex.Providers.Base.Intune.Configs.Microsoft365;

namespace TalleRex.Providers.Base.Intune.Configs;

/// <summary>
/// Config class used to create and manage Microsoft 365
/// Apps
/// </summary>
public class IntuneMicrosoft365AppConfig : IIntuneAppConfig
{
    /// <summary>
    /// Graph type tag that selects the office suite app shape. The value is fixed, so all three Win
    /// configs differ only in this tag and in Type.
    /// </summary>
    public string ODataType => "#microsoft.graph.officeSuiteApp";

    public IntuneAppOs Os => IntuneAppOs.Win;

    /// <summary>
    /// Win365 marks this config, so code that switches on Type can find the office suite settings.
    /// </summary>
    public IntuneAppType Type => IntuneAppType.Win365;

    /// <summary>
    /// Determines the products that are installed.
    /// Supported products are:
    /// O365ProPlusRetail
    /// VisioProRetail
    /// VisioProXVolume
    /// ProjectProRetail
    /// ProjectProXVolume
    /// Default:  o365ProPlusRetail
    /// </summary>
    [DataMember]
    public string[] ProductIds { get; set; } = { "o365ProPlusRetail" };

    /// <summary>
    /// Each true flag leaves that Office app out of the install. A new instance defaults every flag
    /// to false, so nothing is excluded unless set.
    /// </summary>
    [DataMember]
    public ExcludedAppsConfig ExcludedApps { get; set; } =
        new ExcludedAppsConfig();

    /// <summary>
    /// Configure the Office update channel based on your company’s needs.
    /// Default:  Current
    /// </summary>
    [DataMember]
    public OfficeSuiteUpdateChannel UpdateChannel { get; set; } =
        OfficeSuiteUpdateChannel.Current;
    
    /// <summary>
    /// Version of the office suite that will be installed.
    /// Default:  Latest version
    /// </summary>
    [DataMember]
    public string TargetVersion { get; set; } = "";

    /// <summary>
    /// Choose the Office suite’s architecture.
    /// Default:  X64
    /// </summary>
    [DataMember]
    public OfficePlatformArchitecture OfficePlatformArchitecture { get; set; } =
        OfficePlatformArchitecture.X64;

    /// <summary>
    /// Languages, by standard code, to install with Microsoft 365
    /// Default:  en-US
    /// </summary>
    [DataMember]
    public string[] LocalesToInstall { get; set; } = { "en-US" };

    /// <summary>
    /// Left at the enum's default value, unlike the other settings here, which all have explicit
    /// defaults.
    /// </summary>
    [DataMember]
    public InstallProgressDisplayLevel InstallProgressDisplayLevel { get; set; }

    /// <summary>
    /// Default file format Office apps save in. Defaults to the Open XML formats.
    /// </summary>
    [DataMember]
    public OfficeSuiteDefaultFileFormat OfficeSuiteAppDefaultFileFormat { get; set; } =
        OfficeSuiteDefaultFileFormat.OfficeOpenXMLFormat;

    /// <summary>
    /// Automatically accept the Microsoft Software License Terms. These
    /// terms will then be accepted for Office apps when they install.
    /// Default:  TRUE
    /// </summary>
    [DataMember]
    public bool AutoAcceptEula { get; set; } = true;

    /// <summary>
    /// Install Office apps on multiple devices that have the same user
    /// Default:  FALSE
    /// </summary>
    [DataMember]
    public bool UseSharedComputerActivation { get; set; } = false;

    /// <summary>
    /// Remove any existing versions of Office that were not deployed
    /// by Microsoft Endpoint Manager.  Note that existing versions of
    /// Microsoft 365 Apps will be uninstalled if they don’t match the
    /// specified architecture or update channel.
    /// Default:  TRUE
    /// </summary>
    [DataMember]
    public bool ShouldUninstallOlderVersionsOfOffice { get; set; } = true;
}
