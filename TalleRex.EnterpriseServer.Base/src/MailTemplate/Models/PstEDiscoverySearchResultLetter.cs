/*
 * Holds a download link, its lifetime in hours, the match count and a publish-failure flag for a
 * search result email.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class PstEDiscoverySearchResultLetter : StatementModel
    {
        public string DownloadLink { get; set; }

        public int LinkExpirationHours { get; set; }
        public int MatchedCount { get; set; }
        public bool PublishFailed { get; set; }
    }
}
