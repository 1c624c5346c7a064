using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// An organization's (or a space's) counts of created objects against their allocated
    /// quotas; the "CurrentOrganization" counts cover the one organization when the others
    /// cover the whole space. ServiceLevels and O365Offers hold the per-level and per-offer quota
    /// values.
    /// </summary>
    [Serializable]
    public class OrganizationStatistics
    {
        public int AllocatedUsers { get; set; }
        public int CreatedUsers { get; set; }
        public int CreatedUsersCurrentOrganization { get; set; }
        public int AllocatedDeletedUsers { get; set; }
        public int DeletedUsers { get; set; }
        public int DeletedUsersCurrentOrganization { get; set; }
        public int AllocatedO365Users { get; set; }
        public int O365Users { get; set; }
        public int O365UsersCurrentOrganization { get; set; }
        public int AllocatedO365SharedMailboxes { get; set; }
        public int O365SharedMailboxes { get; set; }
        public int AllocatedO365ResourceMailboxes { get; set; }
        public int O365ResourceMailboxes { get; set; }
        public int AllocatedJournalingRules { get; set; }
        public int CreatedJournalingRules { get; set; }
        public int CreatedJournalingRulesCurrentOrganization { get; set; }
        public int CreatedSharePointOnlineSiteCollections { get; set; }
        public int CreatedSharePointOnlineSiteCollectionsCurrentOrganization { get; set; }
        public int AllocatedRdsUsers { get; set; }
        public int CreatedRdsUsers { get; set; }
        public int AllocatedEnterpriseStorageSpace { get; set; }
        public int UsedEnterpriseStorageSpace { get; set; }
        public List<QuotaValueInfo> ServiceLevels { get; set; } = new List<QuotaValueInfo>();
        public List<QuotaValueInfo> O365Offers { get; set; } = new List<QuotaValueInfo>();
        // The quotas of the dynamic distribution list, transport rule and Office 365 domain pages (allocated -1 is
        // unlimited; "CurrentOrganization" counts this organization's own, the others the whole space's).
        public int AllocatedDynamicDistributionLists { get; set; }
        public int CreatedDynamicDistributionLists { get; set; }
        public int CreatedDynamicDistributionListsCurrentOrganization { get; set; }
        public int AllocatedTransportRules { get; set; }
        public int CreatedTransportRules { get; set; }
        public int CreatedTransportRulesCurrentOrganization { get; set; }
        public int AllocatedO365Domains { get; set; }
        public int O365Domains { get; set; }
        // Cloud folders (enterprise storage) and personal folders: counts, and space in MB (allocated -1 is unlimited).
        public int AllocatedEnterpriseStorageFolders { get; set; }
        public int CreatedEnterpriseStorageFolders { get; set; }
        public int CreatedEnterpriseStorageFoldersCurrentOrganization { get; set; }
        public int UsedEnterpriseStorageSpaceCurrentOrganization { get; set; }
        public int AllocatedEnterpriseStoragePersonalFolders { get; set; }
        public int CreatedEnterpriseStoragePersonalFolders { get; set; }
        public int CreatedEnterpriseStoragePersonalFoldersCurrentOrganization { get; set; }
        public int AllocatedEnterpriseStoragePersonalFoldersSpaces { get; set; }
        public int UsedEnterpriseStoragePersonalFoldersSpaces { get; set; }
        // The counters ReportController's organization report reads (domains, RDS, SharePoint, Exchange allocations).
        public int O365DomainsCurrentOrganization { get; set; }
        public int AllocatedRdsServers { get; set; }
        public int CreatedRdsServersCurrentOrganization { get; set; }
        public int CreatedRdsUsersCurrentOrganization { get; set; }
        public int AllocatedRdsCollections { get; set; }
        public int CreatedRdsCollectionsCurrentOrganization { get; set; }
        public int AllocatedSharePointSiteCollections { get; set; }
        public double AllocatedSharePointSiteCollectionsSize { get; set; }
        public int AllocatedMailboxes { get; set; }
        public int AllocatedDiskSpace { get; set; }
        public int AllocatedPublicFolders { get; set; }
        // The Exchange counts TalleRex.Portal.Modules UserActions checks before converting mailboxes (TalleRex.EnterpriseServer.DataBase's CreatedMailboxes/CreatedResourceMailboxes/CreatedSharedMailboxes columns).
        public int CreatedMailboxes { get; set; }
        public int AllocatedResourceMailboxes { get; set; }
        public int CreatedResourceMailboxes { get; set; }
        public int AllocatedSharedMailboxes { get; set; }
        public int CreatedSharedMailboxes { get; set; }
    }
}
