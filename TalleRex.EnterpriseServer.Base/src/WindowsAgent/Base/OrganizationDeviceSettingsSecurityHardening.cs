#pragma warning disable CA1720
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class OrganizationDeviceSettingsSecurityHardening
{
    /// <summary>
    /// Switches are not grouped by area; related ones, such as the two WinRM basic-auth entries or
    /// the two autoplay entries, sit next to each other, but browser and reader entries are spread
    /// through the list.
    /// </summary>
    public bool? LsaProtection { get; set; }
    public bool? UacAutomaticDeny { get; set; }
    public bool? AdditionalAuth { get; set; }
    public bool? DontExecuteAutorun { get; set; }
    public bool? SetLanNtlmV2 { get; set; }
    public bool? DisableAnonymousShares { get; set; }
    public bool? DisableNetworkBridge { get; set; }
    public bool? EnableAdminPassManagement { get; set; }
    public bool? DisableLocalPasswordStorage { get; set; }
    public bool? MsNetworkClientSignCommunications { get; set; }
    public bool? UacLocalAccountRestrictions { get; set; }
    public bool? ProhibitInternetConnectionSharing { get; set; }
    public bool? DisableInvalidSignatureInstallations { get; set; }
    public bool? DisableContinueRunningOnChromeClosed { get; set; }
    public bool? DisableChromePasswordManager { get; set; }
    public bool? DisableInstallElevanted { get; set; }
    public bool? DisableJsAdobeDc { get; set; }
    public bool? DomainUserElevateNetworkLocation { get; set; }
    public bool? BlockChromeThirdPartyCookies { get; set; }
    public bool? ControlledFolderAccess { get; set; }
    public bool? DisableFlashAdobeReaderDc { get; set; }
    public bool? DisableJsAdobeReaderDc { get; set; }
    public bool? RemoteDesktopSecurityTls { get; set; }
    public bool? BlankPasswordsToConsoleLogon { get; set; }
    public bool? DisableDeviceInstallSoftwareRequestErrorReport { get; set; }
    public bool? InteractiveLogonFirst { get; set; }
    public bool? MdmWinsOverGp { get; set; }
    public bool? PreventIcmpRedirectsFromOerriding { get; set; }
    public bool? BlockOutdatedActivexForIe { get; set; }
    /// <summary>
    /// Client and service are set separately, so one can be enabled while the other stays null.
    /// </summary>
    public bool? DisableBasicAuthForWinRmClient { get; set; }
    public bool? DisableBasicAuthForWinRmService { get; set; }
    public bool? DisableAutoplayForNonVolumeDevices { get; set; }
    public bool? DisableAutoplayForAllVolumeDevices { get; set; }
    public bool? DisableEnumerateAdministratorOnElevation { get; set; }
    public bool? DisableIpSourceRouting { get; set; }
    public bool? DisableMergeMsDefenderRules { get; set; }
    public bool? DisableMergeMsDefenderConnection { get; set; }
    public bool? DisableSmbV1ClientDriver { get; set; }
    public bool? DisableSolicitedRemoteAssistance { get; set; }
    public bool? HideOptionChangeUpdates { get; set; }
    public bool? MsOfficeEnableAutoUpdates { get; set; }
    public bool? SetIpV6SourceRoutingHighestProtection { get; set; }
}
