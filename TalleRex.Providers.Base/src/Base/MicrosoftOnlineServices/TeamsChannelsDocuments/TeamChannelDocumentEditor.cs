/*
 * Who created or changed a document: a display name plus application and user ids.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class TeamChannelDocumentEditor
    {
        public string DisplayName { get; set; }
        public string ApplicationId { get; set; }
        public string UserId { get; set; }
    }
}
