/*
 * Enumerations for Windows agent policy settings: device kind, restart notice dismissal,
 * trusted-site zones, firewall toggles, screen saver, update behaviour and schedule, MAPI profile
 * and cache span, and internet-zone logon. Several members are aliases that share a number with
 * another member, so the different names used elsewhere map onto the same value. Because of those
 * aliases, converting such a value back to text may yield either name.
 */
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using WriteLogCommandLogType = TalleRex.Providers.WinAgent.Commands.WriteLogCommandLogType;

using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.DirectoryServices.Protocols;


namespace TalleRex.Providers.WinAgent
{
    public enum DeviceType
    {
        Workstation = 0,
        Server = 1
    }

    public enum AutoRestartRequiredNotificationDismissalEnum
    {
        Undefined = 0,
        Auto = 1,
        UserAction = 2,
        // TalleRex.Portal.Modules WindowsUpdateSettings' default when no policy is set.
        NotConfigured = 3
    }

    public enum TrustedSiteZone
    {
        Intranet = 0,
        Trusted = 1
    }

    /// <summary>
    /// Each network profile has a pair of values, even to disable and odd to enable: 0/1 domain,
    /// 2/3 public and 4/5 private.
    /// </summary>
    public enum FirewallCommand
    {
        DisableDomainNetworks = 0,
        EnableDomainNetworks = 1,
        DisablePublicNetworks = 2,
        EnablePublicNetworks = 3,
        DisablePrivateNetworks = 4,
        EnablePrivateNetworks = 5
    }

    public enum ScreenSaver
    {
        None = 0,
        Text3D = 1,
        Blank = 2,
        Bubbles = 3,
        Mystify = 4,
        Photos = 5,
        Ribbons = 6,
        // The name the portal's policy editor (TalleRex.Portal.Modules ValreLor WinAgentSettingsEdit) gives Text3D.
        ThreeDText = Text3D
    }

    /// <summary>
    /// Numbering starts at 2, so the type's default value 0 matches no named member.
    /// </summary>
    public enum WindowsUpdateOptions
    {
        NotifyBeforeDownload = 2,
        AutomaticallyDownloadAndNotify = 3,
        AutomaticallyDownloadAndInstall = 4,
        RequiredAndUserControlled = 5,
        // TalleRex.Portal.Modules WindowsUpdateSettings' name; TalleRex.EnterpriseServer.Base's copy describes 4 as "Automatically download and schedule installation".
        AutoDownloadAndScheduledInstall = AutomaticallyDownloadAndInstall
    }

    /// <summary>
    /// EveryDay is 0 and Sunday through Saturday run 1 to 7, unlike System.DayOfWeek, where Sunday
    /// is 0.
    /// </summary>
    public enum WindowsUpdateDayOfWeen
    {
        EveryDay = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7
    }

    public enum MapiProfiles
    {
        OnPremise = 0,
        O365 = 1,
        // The names the portal's policy editor gives the two profiles (its MapiProfileType).
        ExchangeOnPremise = OnPremise,
        Office365 = O365
    }

    /// <summary>
    /// ThreeYears to FiveYears take 11 to 13, after All at 10, so numeric order stops following
    /// cache length past TwoYears.
    /// </summary>
    public enum MapiExchangeCache
    {
        Default = 0,
        None = 1,
        ThreeDays = 2,
        OneWeek = 3,
        TwoWeeks = 4,
        OneMonth = 5,
        ThreeMonths = 6,
        SixMonths = 7,
        OneYear = 8,
        TwoYears = 9,
        All = 10,
        // The names the portal's policy editor gives ThreeMonths/SixMonths.
        ThreeMonth = ThreeMonths,
        SixMonth = SixMonths,
        // Offered by the portal's policy editor.
        ThreeYears = 11,
        FourYears = 12,
        FiveYears = 13
    }

    public enum InternetZoneSettingsLogon
    {
        AutomaticLogonWithCurrentUsernameAndPassword = 0,
        PromtForUserNameAndPassword = 0x00002710, // 10000
        AutomaticLogonOnlyInIntranetZone = 0x00004E20, // 20000
        AnonimousLogon = 0x00007530 // 30000
    }
}
