/*
 * One page of channel documents with its paging values. Data starts as an empty array and PageSize
 * as int.MaxValue.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class TeamChannelDocumentsPaged
    {
        public TeamChannelDocument[] Data { get; set; } = System.Array.Empty<TeamChannelDocument>();
        public int PageSize { get; set; } = int.MaxValue;
        public int PageIndex { get; set; }
        public int Total { get; set; }
    }
}
