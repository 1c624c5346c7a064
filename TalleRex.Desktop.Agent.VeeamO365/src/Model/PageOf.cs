using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Desktop.Agent.VeeamO365.Client;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A page of a listing: the offset and limit the server used, its items, and its links
    /// ("next" while more pages follow).
    /// </summary>
    [DataContract]
    public class PageOf<T> : IPagedResut<T>
    {
        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public int? Offset { get; set; }

        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public int? Limit { get; set; }

        [DataMember(Name = "results", EmitDefaultValue = false)]
        public List<T> Results { get; set; } = new List<T>();

        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; set; } = new Dictionary<string, RESTLinkHAL>();
    }

    public class PageOfRESTUser : PageOf<RESTUser> { }

    public class PageOfRESTGroup : PageOf<RESTGroup> { }

    public class PageOfRESTGroupMember : PageOf<RESTGroupMember> { }

    public class PageOfRESTSite : PageOf<RESTSite> { }

    public class PageOfRESTTeam : PageOf<RESTTeam> { }

    public class PageOfRESTJobSession : PageOf<RESTJobSession> { }

    public class PageOfRESTLogItem : PageOf<RESTLogItem> { }

    public class PageOfRESTJobSessionObject : PageOf<RESTJobSessionObject> { }

    public class PageOfRESTApplication : PageOf<RESTApplication> { }

    public class PageOfRESTBackupApplication : PageOf<RESTBackupApplication> { }

    public class PageOfRESTBackupGroupData : PageOf<RESTBackupGroupData> { }

    public class PageOfRESTBackupMailboxData : PageOf<RESTBackupMailboxData> { }

    public class PageOfRESTBackupOneDriveData : PageOf<RESTBackupOneDriveData> { }

    public class PageOfRESTBackupOrganizationData : PageOf<RESTBackupOrganizationData> { }

    public class PageOfRESTBackupRepositoryStorageUsageInfo : PageOf<RESTBackupRepositoryStorageUsageInfo> { }

    public class PageOfRESTBackupSiteData : PageOf<RESTBackupSiteData> { }

    public class PageOfRESTBackupTeamData : PageOf<RESTBackupTeamData> { }

    public class PageOfRESTBackupUserData : PageOf<RESTBackupUserData> { }

    public class PageOfRESTChannelEntity : PageOf<RESTChannelEntity> { }

    public class PageOfRESTDataRetrievalSession : PageOf<RESTDataRetrievalSession> { }

    public class PageOfRESTExchangeFolder : PageOf<RESTExchangeFolder> { }

    public class PageOfRESTExchangeItemsComposed : PageOf<RESTExchangeItemsComposed> { }

    public class PageOfRESTExchangeMailbox : PageOf<RESTExchangeMailbox> { }

    public class PageOfRESTItemComposed : PageOf<RESTItemComposed> { }

    public class PageOfRESTLicensedUser : PageOf<RESTLicensedUser> { }

    public class PageOfRESTOneDrive : PageOf<RESTOneDrive> { }

    public class PageOfRESTOneDriveDocument : PageOf<RESTOneDriveDocument> { }

    public class PageOfRESTOneDriveFolder : PageOf<RESTOneDriveFolder> { }

    public class PageOfRESTOrganizationStorageSpaceUsage : PageOf<RESTOrganizationStorageSpaceUsage> { }

    public class PageOfRESTRestorePoint : PageOf<RESTRestorePoint> { }

    public class PageOfRESTRestorePointGroup : PageOf<RESTRestorePointGroup> { }

    public class PageOfRESTRestorePointMailbox : PageOf<RESTRestorePointMailbox> { }

    public class PageOfRESTRestorePointOneDrive : PageOf<RESTRestorePointOneDrive> { }

    public class PageOfRESTRestorePointSite : PageOf<RESTRestorePointSite> { }

    public class PageOfRESTRestorePointTeam : PageOf<RESTRestorePointTeam> { }

    public class PageOfRESTRestorePointUser : PageOf<RESTRestorePointUser> { }

    public class PageOfRESTRestoreSession : PageOf<RESTRestoreSession> { }

    public class PageOfRESTRestoreSessionEvent : PageOf<RESTRestoreSessionEvent> { }

    public class PageOfRESTSharePointAttachment : PageOf<RESTSharePointAttachment> { }

    public class PageOfRESTSharePointDocument : PageOf<RESTSharePointDocument> { }

    public class PageOfRESTSharePointFolder : PageOf<RESTSharePointFolder> { }

    public class PageOfRESTSharePointItem : PageOf<RESTSharePointItem> { }

    public class PageOfRESTSharePointLibrary : PageOf<RESTSharePointLibrary> { }

    public class PageOfRESTTeamsFile : PageOf<RESTTeamsFile> { }

    public class PageOfRESTTeamsPost : PageOf<RESTTeamsPost> { }

    public class PageOfRestTeamsTab : PageOf<RestTeamsTab> { }
}
