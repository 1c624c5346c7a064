using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation
{
    /// <summary>
    /// One email selected for remediation.
    /// </summary>
    public class EmailRemediationItem
    {
        public string NetworkMessageId { get; set; }

        public string RecipientEmailAddress { get; set; }
    }

    /// <summary>
    /// A remediation covering every listed item under one action, display name and severity.
    /// </summary>
    public class EmailRemediationRequest
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>softDelete | hardDelete | move | moveToJunk | moveToDeletedItems</summary>
        public string Action { get; set; }

        /// <summary>
        /// When true, the sender's copy of each message is remediated as well as the recipient's.
        /// </summary>
        public bool RemediateSendersCopy { get; set; }

        /// <summary>info | low | medium | high</summary>
        public string Severity { get; set; } = "medium";

        /// <summary>
        /// Each item pairs a network message id with one recipient, so the same message sent to
        /// several recipients needs one item per recipient.
        /// </summary>
        public List<EmailRemediationItem> Items { get; set; } = new List<EmailRemediationItem>();
    }

    /// <summary>
    /// Outcome of a remediation request. A missing permission is reported
    /// through PermissionMissing so the caller decides how to phrase the error.
    /// </summary>
    public class EmailRemediationOutcome
    {
        /// <summary>
        /// Accepted and StatusCode together describe the response; StatusCode keeps the raw HTTP
        /// code for cases Accepted alone does not explain.
        /// </summary>
        public bool Accepted { get; set; }

        public int StatusCode { get; set; }

        /// <summary>
        /// Link to this remediation's results/progress.
        /// </summary>
        public string ActionCenterLink { get; set; }

        /// <summary>
        /// Kept apart from Error so the caller can choose the wording.
        /// </summary>
        public bool PermissionMissing { get; set; }

        public string Error { get; set; }
    }
}
