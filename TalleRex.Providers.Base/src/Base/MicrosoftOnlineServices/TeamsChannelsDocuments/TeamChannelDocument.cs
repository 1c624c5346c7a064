/*
 * One file or folder entry in a team channel's document store, with its size, type, timestamps,
 * web link, and who created and last changed it.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class TeamChannelDocument
    {
        public string DriveItemId { get; set; }
        public string ParentFolderId { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public bool IsFile { get; set; }
        public bool IsFolder { get; set; }
        public string MimeType { get; set; }
        /// <summary>
        /// Nullable, so an unknown time stays null.
        /// </summary>
        public DateTimeOffset? CreatedDateTime { get; set; }
        public DateTimeOffset? LastModifiedDateTime { get; set; }
        public TeamChannelDocumentEditor CreatedEditor { get; set; }
        public TeamChannelDocumentEditor LastModifiedEditor { get; set; }
        public string WebUrl { get; set; }
    }
}
