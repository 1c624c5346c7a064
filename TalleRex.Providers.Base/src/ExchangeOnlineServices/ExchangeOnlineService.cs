using System;
using System.Collections.Generic;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.RootServers
{
    public enum FileSystems
    {
        None, NTFS, FAT16, FAT32, FATX, exFAT, ReFS,
        ISO9660, Joliet, UDF,
        ext, ext2, ext3, ext4, ext3cow, Next3,
        ReiserFS, Reiser4, Tux3,
        btrfs, EncFS,
        APFS, HFS, HFSPlus, HFSX,
        UFS, XFS, ZFS, VxFS, s5fs, minix, LFS, HTFS, FFS,
        Other
    }
}

namespace TalleRex.Providers.MicrosoftOnlineServices.CommunicationService
{
    public enum EventInfoType
    {
        Incremental, Full
    }

    [Flags]
    public enum EventType
    {
        Incident, PlannedMaintenance, MessageCenterMessage
    }

    public enum ServiceStatus
    {
        /// <summary>
        /// Members up to InformationUnavailable are numbered 0 to 8 by position, while
        /// ServiceOperational is pinned at 99. Inserting a member before InformationUnavailable
        /// renumbers the members after it but leaves ServiceOperational unchanged.
        /// </summary>
        ServiceInterruption, ServiceDegradation, RestoringService, ExtendedRecovery, Investigating, ServiceRestored, FalsePositive, PIRPublished, InformationUnavailable, ServiceOperational = 99
    }
}

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    public interface IAzureService
    {
        /// <summary>
        /// The result is nullable, so callers must handle a call that yields no application id.
        /// </summary>
        Guid? CreateCSPBillingUsageApplicationForTenant(HostedSolution.OrganizationO365Settings o365Settings);
        Common.BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(HostedSolution.OrganizationO365Settings o365Settings);
        Common.BoolResult RemoveCSPBillingUsageApplicationFromTenant(HostedSolution.OrganizationO365Settings o365Settings);
    }
}

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection
{
    public interface IAzureInformationProtectionService
    {
        /// <summary>
        /// The byte array carries no file name, so the extension is passed alongside it.
        /// </summary>
        byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension);
        Label[] GetAipLabels();
    }
}

namespace TalleRex.Providers.MicrosoftOnlineServices
{
    public enum MosDomainTypes
    {
        None, Managed, Federated,
        // A verified domain of the customer's own (not the tenant's onmicrosoft.com one); the Azure domain
        // service offers these as its managed domain.
        Custom,
        // A domain the organization uses with Office 365 (the domain settings page's choice besides None).
        O365,
        // A domain of no known Office 365 type (TalleRex.Portal.Modules ExchangeDomainNamesDataTable).
        Unknown = 5
    }
}

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureBilling
{
    public enum UtilizationGranularity
    {
        Daily, Hourly
    }
}
