namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers
{
    /// <summary>
    /// Represents the delivery outcome of a report email.
    /// </summary>
    public enum ReportEmailOutcome
    {
        /// <summary>The email was sent successfully.</summary>
        Sent = 0,

        /// <summary>The email was sent to a subset of the recipients.</summary>
        PartiallySent = 1,

        /// <summary>Sending failed.</summary>
        Failed = 2,

        /// <summary>The email template is missing or disabled; nothing was sent.</summary>
        TemplateDisabled = 3,

        /// <summary>There were no eligible recipients.</summary>
        NoRecipients = 4,

        /// <summary>No sender address (From) could be resolved.</summary>
        NoSender = 5
    }
}
