/*
 * Reads Windows agent configuration values into a security hardening settings object and builds
 * WSUS computer group names. The hardening reader copies each flag from the WinAgentSettings
 * collection, by its key, into a new OrganizationDeviceSettingsSecurityHardening, with one
 * assignment per property. The group name helpers either clean a given name by deleting the
 * characters +, &, (, ) and /, or first join an organization name and a setting name with " - "
 * and then clean the result.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Builds a new object on each call and reads or changes no controller state, so the result
        /// depends only on the passed settings. Each property takes the BoolValue of the entry
        /// found under its matching WinAgentSettingsKey. What happens for a key the collection
        /// lacks is decided by the WinAgentSettings indexer, not here.
        /// </summary>
        public OrganizationDeviceSettingsSecurityHardening GetSecurityHardeningSettings(WinAgentSettings settings)
        {
            // The first block uses keys with the Security prefix and the block after the blank
            // line uses keys without it. Property and key names match one to one, so adding a flag
            // means adding both a key and a line here.
            return new OrganizationDeviceSettingsSecurityHardening
            {
                LsaProtection = settings[WinAgentSettingsKey.SecurityLsaProtection].BoolValue,
                UacAutomaticDeny = settings[WinAgentSettingsKey.SecurityUacAutomaticDeny].BoolValue,
                AdditionalAuth = settings[WinAgentSettingsKey.SecurityAdditionalAuth].BoolValue,
                DontExecuteAutorun = settings[WinAgentSettingsKey.SecurityDontExecuteAutorun].BoolValue,
                SetLanNtlmV2 = settings[WinAgentSettingsKey.SecuritySetLanNtlmV2].BoolValue,
                DisableAnonymousShares = settings[WinAgentSettingsKey.SecurityDisableAnonymousShares].BoolValue,
                DisableNetworkBridge = settings[WinAgentSettingsKey.SecurityDisableNetworkBridge].BoolValue,
                EnableAdminPassManagement = settings[WinAgentSettingsKey.SecurityEnableAdminPassManagement].BoolValue,
                DisableLocalPasswordStorage = settings[WinAgentSettingsKey.SecurityDisableLocalPasswordStorage].BoolValue,
                MsNetworkClientSignCommunications = settings[WinAgentSettingsKey.SecurityMsNetworkClientSignCommunications].BoolValue,
                UacLocalAccountRestrictions = settings[WinAgentSettingsKey.SecurityUacLocalAccountRestrictions].BoolValue,
                ProhibitInternetConnectionSharing = settings[WinAgentSettingsKey.SecurityProhibitInternetConnectionSharing].BoolValue,
                DisableInvalidSignatureInstallations = settings[WinAgentSettingsKey.SecurityDisableInvalidSignatureInstallations].BoolValue,
                DisableContinueRunningOnChromeClosed = settings[WinAgentSettingsKey.SecurityDisableContinueRunningOnChromeClosed].BoolValue,
                DisableChromePasswordManager = settings[WinAgentSettingsKey.SecurityDisableChromePasswordManager].BoolValue,
                DisableInstallElevanted = settings[WinAgentSettingsKey.SecurityDisableInstallElevanted].BoolValue,
                DisableJsAdobeDc = settings[WinAgentSettingsKey.SecurityDisableJsAdobeDc].BoolValue,
                DomainUserElevateNetworkLocation = settings[WinAgentSettingsKey.SecurityDomainUserElevateNetworkLocation].BoolValue,
                BlockChromeThirdPartyCookies = settings[WinAgentSettingsKey.SecurityBlockChromeThirdPartyCookies].BoolValue,
                ControlledFolderAccess = settings[WinAgentSettingsKey.SecurityControlledFolderAccess].BoolValue,
                DisableFlashAdobeReaderDc = settings[WinAgentSettingsKey.SecurityDisableFlashAdobeReaderDc].BoolValue,
                DisableJsAdobeReaderDc = settings[WinAgentSettingsKey.SecurityDisableJsAdobeReaderDc].BoolValue,
                RemoteDesktopSecurityTls = settings[WinAgentSettingsKey.SecurityRemoteDesktopSecurityTls].BoolValue,
                BlankPasswordsToConsoleLogon = settings[WinAgentSettingsKey.SecurityBlankPasswordsToConsoleLogon].BoolValue,
                InteractiveLogonFirst = settings[WinAgentSettingsKey.SecurityInteractiveLogonFirst].BoolValue,
                MdmWinsOverGp = settings[WinAgentSettingsKey.SecurityMdmWinsOverGp].BoolValue,

                DisableDeviceInstallSoftwareRequestErrorReport = settings[WinAgentSettingsKey.DisableDeviceInstallSoftwareRequestErrorReport].BoolValue,
                PreventIcmpRedirectsFromOerriding = settings[WinAgentSettingsKey.PreventIcmpRedirectsFromOerriding].BoolValue,
                BlockOutdatedActivexForIe = settings[WinAgentSettingsKey.BlockOutdatedActivexForIe].BoolValue,
                DisableBasicAuthForWinRmClient = settings[WinAgentSettingsKey.DisableBasicAuthForWinRmClient].BoolValue,
                DisableBasicAuthForWinRmService = settings[WinAgentSettingsKey.DisableBasicAuthForWinRmService].BoolValue,
                DisableAutoplayForNonVolumeDevices = settings[WinAgentSettingsKey.DisableAutoplayForNonVolumeDevices].BoolValue,
                DisableAutoplayForAllVolumeDevices = settings[WinAgentSettingsKey.DisableAutoplayForAllVolumeDevices].BoolValue,
                DisableEnumerateAdministratorOnElevation = settings[WinAgentSettingsKey.DisableEnumerateAdministratorOnElevation].BoolValue,
                DisableIpSourceRouting = settings[WinAgentSettingsKey.DisableIpSourceRouting].BoolValue,
                DisableMergeMsDefenderRules = settings[WinAgentSettingsKey.DisableMergeMsDefenderRules].BoolValue,
                DisableMergeMsDefenderConnection = settings[WinAgentSettingsKey.DisableMergeMsDefenderConnection].BoolValue,
                DisableSmbV1ClientDriver = settings[WinAgentSettingsKey.DisableSmbV1ClientDriver].BoolValue,
                DisableSolicitedRemoteAssistance = settings[WinAgentSettingsKey.DisableSolicitedRemoteAssistance].BoolValue,
                HideOptionChangeUpdates = settings[WinAgentSettingsKey.HideOptionChangeUpdates].BoolValue,
                MsOfficeEnableAutoUpdates = settings[WinAgentSettingsKey.MsOfficeEnableAutoUpdates].BoolValue,
                SetIpV6SourceRoutingHighestProtection = settings[WinAgentSettingsKey.SetIpV6SourceRoutingHighestProtection].BoolValue
            };
        }

        /// <summary>
        /// Returns the group name with the characters +, &amp;, (, ) and / removed; everything
        /// else, including spaces, is kept.
        /// </summary>
        public string GetWsusComputerGroupName(string groupName)
        {
            // Null and empty input come back unchanged, so a null name stays null instead of
            // throwing inside Replace.
            if (string.IsNullOrEmpty(groupName)) return groupName;
            // Characters are deleted rather than replaced by a space, so the spaces around them
            // remain: "Sales & Marketing (EU)/West" becomes "Sales  Marketing EUWest", with two
            // spaces in the middle. The case-insensitive comparison makes no difference for these
            // symbols.
            return groupName.Replace("+", "", global::System.StringComparison.InvariantCultureIgnoreCase)
                .Replace("&", "", global::System.StringComparison.InvariantCultureIgnoreCase)
                .Replace("(", "", global::System.StringComparison.InvariantCultureIgnoreCase)
                .Replace(")", "", global::System.StringComparison.InvariantCultureIgnoreCase)
                .Replace("/", "", global::System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Joins the two parts with " - " before cleaning, so "A+B" and "Patch (Test)" give "AB -
        /// Patch Test".
        /// </summary>
        public string GetWsusComputerGroupName(string orgName, string settingName)
        {
            // String concatenation treats a null part as empty, so the joined text always contains
            // " - " and is never null or empty. The null and empty check of the single-argument
            // overload therefore never returns early on this path.
            return GetWsusComputerGroupName(orgName + " - " + settingName);
        }
    }
}
