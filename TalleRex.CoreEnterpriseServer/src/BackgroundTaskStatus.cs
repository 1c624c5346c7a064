/*
 * Shared enums and one interface for the enterprise server: background task, account, package,
 * domain, IP pool, maintenance, schedule and user states, plus a string-keyed settings contract.
 * Several enums start at 1, so a zero default matches no named member. DemandAccount and
 * DemandPackage are bit flags; the rest hold single values.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace TalleRex.CoreEnterpriseServer
{
    /// <summary>
    /// Numbering starts at 1, so an unset field (0) matches no member; Abort, Starting and Stopping
    /// take 2, 3 and 4 implicitly.
    /// </summary>
    public enum BackgroundTaskStatus
    {
        Run = 1,
        Abort,
        Starting,
        Stopping
    }

    /// <summary>
    /// Bit flags that begin at 2, so no member uses bit 1 and none is zero; combine them with | and
    /// test them with &amp; or HasFlag.
    /// </summary>
    [Flags]
    public enum DemandAccount
    {
        IsActive = 2,
        IsAdmin = 4,
        IsReseller = 8,
        IsPlatformCSR = 16,
        IsPlatformHelpdesk = 32,
        IsResellerCSR = 64,
        IsResellerHelpdesk = 128
    }

    [Flags]
    public enum DemandPackage
    {
        IsActive = 1
    }

    public enum DomainType
    {
        Domain = 0,
        SubDomain = 1,
        ProviderSubDomain = 2,
        DomainPointer = 3
    }

    public enum ExternalLoginType
    {
        Microsoft = 1,
    }

    public interface IKeyValueBunch
    {
        /// <summary>
        /// The indexer carries the Json.NET and XmlSerializer ignore attributes, and GetAllKeys
        /// supplies the names it can be read with.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        string this[string settingName] { get; set; }

        string[] GetAllKeys();
    }

    public enum IPAddressPool
    {
        None = 0,
        General = 1,
        WebSites = 2,
        VpsExternalNetwork = 3,
        VpsManagementNetwork = 4,
        PhoneNumbers = 5,
        LocationIPAddresses = 6
    }

    public enum IntuneCompliantStatus
    {

        NotAvailable = 0,
        Compliant = 1,
        NotCompliant = 2
    }

    public enum MaintenanceMode
    {
        Off = 0,
        Starting = 1,
        On = 2
    }

    public enum O365HealthShortStatus
    {
        Ok,
        Warning,
        Alarm,
        NoStatus
    }

    public enum PackageStatus
    {
        Active = 1,
        Suspended = 2,
        Cancelled = 3,
        New = 4
    }

    public enum RoleAccessType
    {
        /// <summary>
        /// AllowAll is -1, which in two's complement has every bit set; Add (22) and Delete (50)
        /// are not powers of two.
        /// </summary>
        AllowAll = -1,
        DeniedAll = 0,
        View = 1,
        Edit = 2,
        Add = 22,
        Delete = 50
    }

    /// <summary>
    /// Lower numbers mean higher priority, so sorting ascending puts Highest (1) before Lowest (5).
    /// </summary>
    public enum SchedulePriority
    {
        Highest = 1,
        AboveNormal = 2,
        Normal = 3,
        BelowNormal = 4,
        Lowest = 5
    }

    public enum ScheduleStatus
    {
        Idle = 1,
        Running = 2
    }

    public enum ScheduleTaskParameterType
    {
        String = 0,
        Integer = 1,
        Boolean = 2,
        DateTime = 3
    }

    public enum ScheduleType
    {
        OneTime = 0,
        Interval = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4
    }

    public enum UserLoginStatus
    {
        Enabled = 0,
        Disabled = 1,
        LockedOut = 2
    }

    public enum UserRestoreTypes
    {
        Email = 0,
        Sms = 1
    }

    public enum UserRole
    {
        Administrator = 1,
        Reseller = 2,
        User = 3,
        ResellerCSR = 4,
        PlatformCSR = 5,
        ResellerHelpdesk = 6,
        PlatformHelpdesk = 7
    }

    public enum UserStatus
    {
        Active = 1,
        Suspended = 2,
        Cancelled = 3,
        Pending = 4
    }
}
