/*
 * Carries the result of one email threat submission attempt: flags for whether it was sent,
 * whether the message was found and whether a permission was missing, plus the status code,
 * submission details, message metadata, match count and any error text.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission
{
    public class EmailThreatSubmissionOutcome
    {
        public bool Submitted { get; set; }

        public bool MessageFound { get; set; }

        public bool PermissionMissing { get; set; }

        public int StatusCode { get; set; }

        public string SubmissionId { get; set; }

        public string Status { get; set; }

        public string ResultCategory { get; set; }

        public string ResultDetail { get; set; }

        public string Subject { get; set; }

        public string Sender { get; set; }

        public DateTime? ReceivedUtc { get; set; }

        public int MatchingMessages { get; set; }

        public string Error { get; set; }
    }
}
