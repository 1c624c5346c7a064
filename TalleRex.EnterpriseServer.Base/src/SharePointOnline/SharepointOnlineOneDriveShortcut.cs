using System;

namespace TalleRex.EnterpriseServer.Base.SharePointOnline
{
    /// <summary>
    /// A shortcut that adds a SharePoint Online library to the users' OneDrive (a row of SharepointOnlineOneDriveShortcuts).
    /// </summary>
    public class SharepointOnlineOneDriveShortcut
    {
        public int Id { get; set; }

        public int OrgItemId { get; set; }

        public string SiteUrl { get; set; }

        /// <summary>
        /// The site collection of SiteUrl; 0 when there is no site.
        /// </summary>
        public int SiteId { get; set; }

        public Guid? ListId { get; set; }

        public string ListName { get; set; }

        public string Name { get; set; }

        public DateTime? DeletedAt { get; set; }
    }
}
