/*
 * Names the mailbox, Internet message id and category for one email threat submission.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission
{
    public class EmailThreatSubmissionRequest
    {
        public string Mailbox { get; set; }

        public string InternetMessageId { get; set; }

        public string Category { get; set; }
    }
}
