/*
 * Groups a set of drive item ids under the id of one parent folder.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class DriveItemParentGroup
    {
        public string ParentFolderId { get; set; }
        public string[] DriveItemIds { get; set; }
    }
}
