/*
 * Ids, display names and web URLs for a team and one of its channels, plus a drive id and a folder
 * id.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class TeamChannelSettings
    {
        public string TeamId { get; set; }
        public string TeamDisplayName { get; set; }
        public string TeamWebUrl { get; set; }
        public string ChannelId { get; set; }
        public string ChannelDisplayName { get; set; }
        public string ChannelWebUrl { get; set; }
        public string DriveId { get; set; }
        public string FolderId { get; set; }
    }
}
