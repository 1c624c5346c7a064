/*
 * Declares the shared enumerations and a few service interfaces used by the providers for Exchange
 * Online, mail lists, Microsoft online services, OS, remote desktop, root servers, storage,
 * virtualization, web and the Windows agent. Most enums take implicit values counted from 0 in
 * declaration order, so inserting or reordering a member renumbers every member after it. The
 * enums with explicit values keep their numbers whatever the order, and values stored or exchanged
 * as numbers depend on that. The interfaces only declare operations and hold no state, and nothing
 * here fixes an order of calls.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    public enum ExchangeOnlineTransportRuleADComparisonOperatorEnum
    {
        Equal, NotEqual
    }
    public enum ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum
    {
        To, Cc, Bcc, Redirect
    }
    public enum ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum
    {
        Wrap, Ignore, Reject
    }
    public enum ExchangeOnlineTransportRuleDisclaimerLocationEnum
    {
        Prepend, Append
    }
    public enum ExchangeOnlineTransportRuleErrorActionModeEnum
    {
        Ignore, Defer
    }
    public enum ExchangeOnlineTransportRuleFromScopeEnum
    {
        InOrganization, NotInOrganization
    }
    public enum ExchangeOnlineTransportRuleIncidentReportContentEnum
    {
        /// <summary>
        /// Values run 0 to 11 and are not powers of two, so OR-ing them loses information: Subject
        /// (2) | CC (3) gives 3, the same as CC alone.
        /// </summary>
        Sender, Recipients, Subject, CC, BCC, Severity, Override, RuleDetections, FalsePositive, DataClassifications, IdMatch, AttachOriginalMail
    }
    public enum ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum
    {
        Sender, Recipient
    }
    public enum ExchangeOnlineTransportRuleMessageTypeMatchesEnum
    {
        OOF, AutoForward, Encrypted, Calendaring, PermissionControlled, Voicemail, Signed, ApprovalRequest, ReadReceipt
    }
    /// <summary>
    /// Enforce is 0, so a field of this type that is never assigned reads as Enforce.
    /// </summary>
    public enum ExchangeOnlineTransportRuleModeEnum
    {
        Enforce, AuditAndNotify, Audit
    }
    public enum ExchangeOnlineTransportRuleNotifySenderEnum
    {
        NotifyOnly, RejectMessage, RejectUnlessFalsePositiveOverride, RejectUnlessSilentOverride, RejectUnlessExplicitOverride
    }
    public enum ExchangeOnlineTransportRuleSenderAddressLocationEnum
    {
        Header, Envelope, HeaderOrEnvelope
    }
    public enum ExchangeOnlineTransportRuleSenderManagementRelationshipEnum
    {
        Manager, DirectReport
    }
    public enum ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum
    {
        Allow, Reject
    }
    public enum ExchangeOnlineTransportRuleSentToScopeEnum
    {
        InOrganization, NotInOrganization, ExternalPartner, ExternalNonPartner
    }
    public enum ExchangeOnlineTransportRuleSetAuditSeverityEnum
    {
        DoNotAudit, Low, Medium, High
    }
    public enum ExchangeOnlineTransportRuleWithImportanceEnum
    {
        Low, Normal, High
    }
    public enum ExchangeOnlineUmDialPlanUriTypes
    {
        TelExtn, E164, SipName
    }
    public enum UseMapiRichTextFormats
    {
        Never, Always, UseDefaultSettings
    }
}
namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    public enum EventInfoType
    {
        Incremental, Full
    }

    /// <summary>
    /// Implicit values make Incident 0, PlannedMaintenance 1 and MessageCenterMessage 2, so
    /// PlannedMaintenance | MessageCenterMessage is 3.
    /// </summary>
    [Flags]
    public enum EventType
    {
        Incident, PlannedMaintenance, MessageCenterMessage
    }
    public enum PlannedMaintenanceStatus
    {
        Scheduled, InProgress, Complete, Canceled
    }
    public enum ServiceStatus
    {
        /// <summary>
        /// The first nine members are 0 to 8 and ServiceOperational is fixed at 99, so a member
        /// added after InformationUnavailable would get 9 and leave 99 unchanged.
        /// </summary>
        ServiceInterruption, ServiceDegradation, RestoringService, ExtendedRecovery, Investigating, ServiceRestored, FalsePositive, PIRPublished, InformationUnavailable, ServiceOperational = 99
    }
}
namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts
{
    public enum ExchangeOnlineContactsFilter
    {
        /// <summary>
        /// Numbering starts at 1, so MailContacts is 2 and JournalRuleContacts 3, and the default
        /// value 0 matches no named member.
        /// </summary>
        All = 1, MailContacts, JournalRuleContacts
    }
}
namespace TalleRex.Core.Common.Providers.Base.Mail
{
    public enum IceWarpListConfirmSubscription
    {
        None, User, Owner
    }
    /// <summary>
    /// Each right is its own bit, so Receive | Post is 3 and all three rights together are 7.
    /// </summary>
    [Flags]
    public enum IceWarpListDefaultRights
    {
        Receive = 1, Post = 2, Digest = 4
    }
    public enum IceWarpListFromAndReplyToHeader
    {
        NoChange, SetToSender, SetToValue
    }
    public enum IceWarpListMembersSource
    {
        /// <summary>
        /// Only 0, 1 and 3 are named; a value of 2 converts without error but Enum.IsDefined
        /// returns false for it.
        /// </summary>
        MembersInFile = 0, AllDomainUsers = 1, AllDomainAdmins = 3
    }
    public enum IceWarpListOriginator
    {
        Blank, Sender, Owner
    }
    public enum PasswordProtection
    {
        NoProtection, ClientModerated, ServerModerated
    }
    public enum PostingMode
    {
        MembersCanPost, AnyoneCanPost, PasswordProtectedPosting, ModeratorCanPost
    }
    public enum PrefixOption
    {
        Default, Altered, CustomPrefix
    }
    public enum ReplyTo
    {
        RepliesToList, RepliesToSender, RepliesToModerator
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices
{
    public enum MosDomainTypes
    {
        None, Managed, Federated
    }

    public enum O365AgreementType
    {
        Corporate, Government, Academic
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Each operation takes the tenant's O365 settings. Creation returns a nullable Guid, while the
    /// role assignment and the removal report through a BoolResult.
    /// </summary>
    public interface IAzureService
    {
        Guid? CreateCSPBillingUsageApplicationForTenant(HostedSolution.OrganizationO365Settings o365Settings);
        ResultObjects.BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(HostedSolution.OrganizationO365Settings o365Settings);
        ResultObjects.BoolResult RemoveCSPBillingUsageApplicationFromTenant(HostedSolution.OrganizationO365Settings o365Settings);
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling
{
    public enum AzurePlanInvoicePeriod
    {
        Current, Previous
    }
    public enum UtilizationGranularity
    {
        Daily, Hourly
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection
{
    public interface IAzureInformationProtectionService
    {
        /// <summary>
        /// The document comes in and goes back out as whole byte arrays, so the full file is held
        /// in memory on both sides of the call.
        /// </summary>
        byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension);
        Label[] GetAipLabels();
    }

    public enum Permission
    {
        Viewer, Reviewer, CoAuthor, CoOwner
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public enum AlertCategory
    {
        Administrative, Security, Recomendation, Policy, Autoscale
    }

    /// <summary>
    /// All is 0 here and in AlertStatus, so an unassigned filter of either type reads as All.
    /// </summary>
    public enum AlertEventLevel
    {
        All, Critical, Error, Warning, Informational, Verbose
    }

    public enum AlertStatus
    {
        All, Failed, Started, Succeeded
    }

    public enum AlertType
    {
        ActivityLogAlert, MetricsAlert, LogAlert
    }

    public enum PublishingType
    {
        /// <summary>
        /// Undefined is 0 and so is the default value of this type.
        /// </summary>
        Undefined, NotPublished, HalfPublished, FullPublished
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public enum SkuNameEnum
    {
        Free, PerGB2018, PerNode, Premium, Standalone, Standard, Unlimited
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    public enum O365ContractTypes
    {
        Unknown, ResellerPartnerContract, SupportPartnerContract
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    /// <summary>
    /// None is declared last and so is 2 here and 3 in SubscriptionStatus; an unassigned field
    /// reads as License or Active, not None.
    /// </summary>
    public enum BillingType
    {
        License, Usage, None
    }

    public enum SubscriptionStatus
    {
        Active, Suspended, Deleted, None
    }
}
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public enum DomainStatus
    {
        Allowed, Blocked
    }

    public enum FederationExternalAccessType
    {
        OffCompletely, OnExceptForBlockingDomains, OnOnlyForAllowedDomains
    }
}
namespace TalleRex.Core.Common.Providers.Base.OS
{
    public enum OSGuests
    {
        Host, WSL, Cygwin, Wine
    }
    /// <summary>
    /// The short base type leaves room for all nine role bits, since the highest is 256. Min and
    /// Portal are both 1, and Max and Other are both 256.
    /// </summary>
    [Flags]
    public enum ServerTypes : short
    {
        Min = 1,
        Max = 256,
        /// <summary>
        /// The sum 1 + 2 + 4 + ... + 256 is 511, which sets every role bit from Portal to Other.
        /// </summary>
        All = Min | 2 | 4 | 8 | 16 | 32 | 64 | 128 | 256,
        None = 0,
        Portal = 1,
        EnterpriseServer = 2,
        Server = 4,
        WebDav = 8,
        Scheduler = 16,
        Combined = 32,
        Tests = 64,
        Installer = 128,
        Other = 256
    }
    /// <summary>
    /// Values follow the POSIX st_mode layout, with the shifts written so that each equals the
    /// usual octal constant: S_IRUSR is 1 &lt;&lt; 8 = 256 = 0400.
    /// </summary>
    [Flags]
    [Serializable]
    public enum UnixPermission
    {
        /// <summary>
        /// 2 &lt;&lt; 10 = 2048 = 04000, S_ISGID is 1024 = 02000 and S_ISVTX is 512 = 01000, the
        /// three special bits above the nine access bits.
        /// </summary>
        S_ISUID = 2 << 10,
        S_ISGID = 1 << 10,
        S_ISVTX = 1 << 9,

        S_IRUSR = 1 << 8,
        S_IWUSR = 1 << 7,
        S_IXUSR = 1 << 6,
        S_IRGRP = 1 << 5,
        S_IWGRP = 1 << 4,
        S_IXGRP = 1 << 3,
        S_IROTH = 1 << 2,
        S_IWOTH = 1 << 1,
        S_IXOTH = 1 << 0,
        /// <summary>
        /// Group bits 32 + 16 + 8 give 56 = 070; S_IRWXU is 448 = 0700 and S_IRWXO is 7.
        /// </summary>
        S_IRWXG = S_IRGRP | S_IWGRP | S_IXGRP,
        S_IRWXU = S_IRUSR | S_IWUSR | S_IXUSR,
        S_IRWXO = S_IROTH | S_IWOTH | S_IXOTH,
        /// <summary>
        /// 448 + 56 + 7 = 511 = 0777. ALLPERMS adds the 3584 of the special bits to give 4095 =
        /// 07777, and DEFFILEMODE is 438 = 0666.
        /// </summary>
        ACCESSPERMS = S_IRWXU | S_IRWXG | S_IRWXO,
        ALLPERMS = S_ISUID | S_ISGID | S_ISVTX | S_IRWXU | S_IRWXG | S_IRWXO,
        DEFFILEMODE = S_IRUSR | S_IWUSR | S_IRGRP | S_IWGRP | S_IROTH | S_IWOTH,
        /// <summary>
        /// 0xF &lt;&lt; 12 = 61440 = 0170000 masks the file-type field. The types below are codes
        /// within that field, not independent flags: S_IFSOCK (12 &lt;&lt; 12) contains the bits of
        /// both S_IFREG (8 &lt;&lt; 12) and S_IFDIR (4 &lt;&lt; 12). Test a type with (mode &amp;
        /// S_IFMT) == S_IFDIR rather than HasFlag.
        /// </summary>
        S_IFMT = 0xF << 12,
        S_IFDIR = 4 << 12,
        S_IFCHR = 2 << 12,
        S_IFBLK = 6 << 12,
        S_IFREG = 8 << 12,
        S_IFIFO = 1 << 12,
        S_IFLNK = 10 << 12,
        S_IFSOCK = 12 << 12,

        /// <summary>
        /// These names repeat the owner, group and other bits, so Read | Write | Execute |
        /// GroupRead | GroupExecute | OtherRead | OtherExecute is 256 + 128 + 64 + 32 + 8 + 4 + 1 =
        /// 493 = 0755.
        /// </summary>
        Read = S_IRUSR,
        Write = S_IWUSR,
        Execute = S_IXUSR,
        GroupRead = S_IRGRP,
        GroupWrite = S_IWGRP,
        GroupExecute = S_IXGRP,
        OtherRead = S_IROTH,
        OtherWrite = S_IWOTH,
        OtherExecute = S_IXOTH,
        None = 0,
    }
}
namespace TalleRex.Core.Common.Providers.Base.RemoteDesktopServices.Chocolatey
{

    public enum ChocoPackageStatus
    {
        Inactive, Active
    }
    public enum ChocoSourceStatus
    {
        Inactive, Active
    }
}
namespace TalleRex.Core.Common.Providers.Base.RemoteDesktopServices.Enums
{

    public enum BrokenConnectionActionValues 
    {
        Disconnect, LogOff
    }
    public enum ClientDeviceRedirectionOptionValues 
    {
        AudioVideoPlayBack, AudioRecording, SmartCard, PlugAndPlayDevice, Drive, Clipboard
    }
    public enum CommandLineSettings 
    {
        Allow, DoNotAllow, Require
    }
    public enum EncryptionLevel
    {
        Low, ClientCompatible, High, FipsCompliant
    }
    public enum SecurityLayerValues
    {
        RDP, Negotiate, SSL
    }
}
namespace TalleRex.Core.Common.Providers.Base.RootServers
{
    public enum BootLoaders
    {
        None, NT, Grub2, Grub1, LiLO, Other
    }
    public enum DiskFormats
    {
        None, GTP, MBR, Other
    }
    public enum FileSystems
    {
        /// <summary>
        /// Members are implicit, so adding one anywhere before Other raises Other's number.
        /// </summary>
        None, NTFS, FAT16, FAT32, FATX, exFAT, ReFS,
        ISO9660, Joliet, UDF,
        ext, ext2, ext3, ext4, ext3cow, Next3,
        ReiserFS, Reiser4, Tux3,
        btrfs, EncFS,
        APFS, HFS, HFSPlus, HFSX,
        UFS, XFS, ZFS, VxFS, s5fs, minix, LFS, HTFS, FFS,
        Other
    }
    public enum Hosts
    {
        Hardware, HyperV, HyperVContainer, Xen, XenPV, VMWare, Other
    }
    public enum IPProtocols
    {
        TCP, UDP,
        FTP, HTTP, HTTPS, RDP, SSH, SMTP, IMAP, POP, SMB, VNC, IMCP, IPSEC, VPN, Powershell,
    }
    /// <summary>
    /// Servers, products, orders, snapshots, storages and IPs are all addressed by a Key. Errors
    /// surface as a settable Error callback and a LastError text, alongside bool or null-able
    /// results.
    /// </summary>
    public interface IRootServerProvider
    {
        string LastError { get; }
        Action<string> Error { get; set; }
        string Logo { get; }
        string Icon { get; }
        string Name { get; }
        string Description { get; }
        string Currency { get; }
        GlobalSettings Settings { get; }
        IEnumerable<ServerProduct> GetProducts(Boolean SpecialOffers = false);
        ServerProduct GetProduct(Key product);
        IEnumerable<Server> GetServers();
        Server GetServer(Key server);
        bool Start(Key server);
        bool Shutdown(Key server);
        /// <summary>
        /// When omitted, the reboot type is Software and rescueOS is null. C# writes default
        /// arguments into each call site, so callers keep the old defaults until they are
        /// recompiled against a change here.
        /// </summary>
        bool Reboot(Key server, RebootTypes type = RebootTypes.Software, Key rescueOS = null);
        bool FactoryReset(Key server, ServerSetup setup);
        bool OrderServer(Key product, ServerSetup setup = null);
        bool BootIntoRescue(Key server);
        bool IsInRescue(Key server);
        bool RescueBootIntoImage(Key server, string imageUrl);
        OperatingSystem Connect(Key server);
        bool HasTalleRexServer(Key server);
        string TalleRexServerUrl(Key server);
        IEnumerable<Order> GetOrders();
        Order GetOrder(Key order);
        Cancellation Cancel(Key item, DateTime date, string reason);
        bool Withdraw(Key cancellation);
        bool CanDoSnapshot(Key server);
        IEnumerable<Snapshot> GetSnapshots(Key server);
        Snapshot CreateSnapshot(Key server);
        bool RestoreSnapshot(Key snapshot);
        IEnumerable<Storage> GetStorages();
        Storage GetStorage(Key storage);
        IEnumerable<System.Net.IPAddress> GetIPs();
        System.Net.IPAddress GetIP(Key ip);
        bool SetTrafficWarning(Key ipOrServer, Traffic options);
        bool SetupFirewall(Key ipOrServer, FirewallSetup setup);
        FirewallSetup GetFirewall(Key ipOrServer);

        /// <summary>
        /// These three take a Key without saying what kind of item it names, unlike the typed
        /// getters above.
        /// </summary>
        ServerObject Get(Key item);
        bool Rename(Key item, string name);
        bool Delete(Key item);
    }
    /// <summary>
    /// Implicit values make Software 0, Hardware 1, Power 2 and Manual 3.
    /// </summary>
    [Flags]
    public enum RebootTypes
    {
        Software, Hardware, Power, Manual
    }
}
namespace TalleRex.Core.Common.Providers.Base.StorageSpaces
{
    public enum FolderType
    {
        Personal, Shared, DeletedUsersData, RdsCollectionProfileDisk, Package
    }
}
namespace TalleRex.Core.Common.Providers.Base.StorageSpaces.S2D
{
    public enum VolumeDriveType
    {
        Unknown, InvalidRootPath, Removable, Fixed, Remote, CDROM, RAMDisk
    }
}
namespace TalleRex.Core.Common.Providers.Base.Virtualization
{
    public enum ConcreteJobRequestedState
    {
        /// <summary>
        /// Numbering starts at 2, so the default value 0 matches no member.
        /// </summary>
        Start = 2, Suspend = 3, Terminate = 4, Kill = 5
    }
    public enum ControllerType
    {
        IDE, SCSI
    }
    public enum PerformanceMetricCounter
    {
        CpuPercent, MemoryInUseGB, NetworkKBPS, IOPS, LatencyMS, ThroughputKBPS
    }
    public enum ReplicaFrequency
    {
        /// <summary>
        /// Each value is the interval in seconds: Minutes5 is 5 * 60 = 300 and Minutes15 is 15 * 60
        /// = 900.
        /// </summary>
        Seconds30 = 30, Minutes5 = 300, Minutes15 = 900
    }
    public enum ReplicationHealth
    {
        Critical, Warning, Normal, NotApplicable
    }
    public enum ReplicationState
    {
        /// <summary>
        /// Every state has an explicit number from 0 to 14, so reordering the declaration leaves
        /// the values unchanged.
        /// </summary>
        Disabled = 0, Error = 1, FailOverWaitingCompletion = 2, FailedOver = 3, NotApplicable = 4,
        ReadyForInitialReplication = 5, InitialReplicationInProgress = 6, Replicating = 7,
        Resynchronizing = 8, ResynchronizeSuspended = 9, Suspended = 10, SyncedReplicationComplete = 11,
        WaitingForInitialReplication = 12, WaitingForStartResynchronize = 13,
        PreparedForFailover = 14
    }
    public enum ThumbnailSize
    {
        Small80x60 = 5, Medium160x120 = 6, Large320x240 = 7
    }
    public enum VirtualHardDiskFormat
    {
        VHD, VHDX
    }
    public enum VirtualHardDiskType
    {
        /// <summary>
        /// Values start at 2, so the default value 0 matches no member.
        /// </summary>
        Fixed = 2, Dynamic = 3, Differencing = 4, PhysicalDrive = 5
    }
    public enum VirtualMachineProvisioningStatus
    {
        Unknown, OK, Warning, Error, InProgress
    }
    public enum VirtualMachineRequestedState
    {
        /// <summary>
        /// Values are explicit and not in declaration order: Reboot 5 and Resume 6 are declared
        /// last but fall between ShutDown 4 and Reset 10. Conversions from numbers depend on the
        /// values alone.
        /// </summary>
        Start = 2, TurnOff = 3, ShutDown = 4, Reset = 10, Pause = 32768, Save = 32769, Reboot = 5, Resume = 6
    }
    public enum VmReplicationMode
    {
        None = 0, Primary = 1, Replica = 2, TestReplica = 3
    }
}
namespace TalleRex.Core.Common.Providers.Base.Web
{
    public enum ClamScanResults
    {
        Unknown, Clean, VirusDetected, Error, Skipped
    }
    public enum HttpErrorsExistingResponse {
        Auto, Replace, PassThrough
    }
    public enum HttpErrorsMode {
        DetailedLocalOnly, Custom, Detailed
    }
    public enum HttpServers
    {
        IIsExpress, IIs, Cassini, XPS, Kestrel, Lighttpd, Apache, Nginx, Other
    }
    /// <summary>
    /// Each member is its own bit, so a pool setting can combine members, for example Dedicated |
    /// Integrated | dotNetFramework4 = 1 + 8 + 64 = 73.
    /// </summary>
    [Flags]
    public enum SiteAppPoolMode
    {
        Dedicated = 1, Shared = 2,
        Classic = 4, Integrated = 8,
        dotNetFramework1 = 16, dotNetFramework2 = 32, dotNetFramework4 = 64, NoManagedCode = 128
    }
}
namespace TalleRex.Core.Common.Providers.Base.WinAgent
{
    public enum AutoRestartRequiredNotificationDismissalEnum
    {
        Undefined, Auto, UserAction
    }
    public enum DeviceType
    {
        Workstation, Server
    }
    public enum FirewallCommand
    {
        DisableDomainNetworks, EnableDomainNetworks, DisablePublicNetworks, EnablePublicNetworks, DisablePrivateNetworks, EnablePrivateNetworks
    }
    public enum InternetZoneSettingsLogon
    {
        /// <summary>
        /// Values step by 10000 from 0, so the default value is
        /// AutomaticLogonWithCurrentUsernameAndPassword.
        /// </summary>
        AutomaticLogonWithCurrentUsernameAndPassword = 0, PromtForUserNameAndPassword = 10000, AutomaticLogonOnlyInIntranetZone = 20000, AnonimousLogon = 30000
    }
    public enum MapiExchangeCache
    {
        Default, None, ThreeDays, OneWeek, TwoWeeks, OneMonth, ThreeMonths, SixMonths, OneYear, TwoYears, All
    }
    public enum MapiProfiles
    {
        OnPremise = 0, O365 = 1
    }
    public enum ScreenSaver
    {
        None = 0, Text3D = 1, Blank = 2, Bubbles = 3, Mystify = 4, Photos = 5, Ribbons = 6
    }
    public enum TrustedSiteZone
    {
        Intranet, Trusted
    }
    public enum WindowsUpdateOptions
    {
        /// <summary>
        /// Only the first value is given: the rest follow as 3, 4 and 5, and 0 and 1 match no
        /// member.
        /// </summary>
        NotifyBeforeDownload = 2, AutomaticallyDownloadAndNotify, AutomaticallyDownloadAndInstall, RequiredAndUserControlled
    }
}
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public enum WriteLogCommandLogType
    {
        Debug, Error, Fatal, Info, Warn
    }
}
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands.ADSync
{
    public interface IAdSyncCommand
    {
        /// <summary>
        /// The interface only requires the three settable properties and checks none of their
        /// values.
        /// </summary>
        int AccountId { get; set; }
        int RemoteAdUserId { get; set; }
        string UserPrincipalName { get; set; }
    }
}
namespace TalleRex.Core.Common.ResultObjects
{

    [Flags]
    public enum DeploymentParameterValidationKind
    {
        /// <summary>
        /// Kinds combine as bits: AllowEmpty | RegularExpression is 3 and None is 0.
        /// </summary>
        None = 0, AllowEmpty = 1, RegularExpression = 2, Enumeration = 4, Boolean = 8
    }
    [Flags]
    public enum GalleryApplicationWellKnownDependency
    {
        /// <summary>
        /// Dependencies combine as bits, so PHP | MySQL is 1 + 16 = 17.
        /// </summary>
        None = 0, PHP = 1, AspNet20 = 2, AspNet40 = 4, SQL = 8, MySQL = 16
    }
}
