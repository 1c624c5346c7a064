/*
 * Serializable quarantine search request with address, message id, subject, type and received-date
 * filters and a page size.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class SearchQuarantineMessagesRequest
    {
        public string[] RecipientAddresses { get; set; }

        public string[] SenderAddresses { get; set; }

        public string MessageId { get; set; }

        public string Subject { get; set; }

        public string[] QuarantineTypes { get; set; }

        /// <summary>
        /// The received dates are nullable, so either end of the range can stay open. PageSize
        /// reads 0 when unset.
        /// </summary>
        public DateTime? StartReceivedDate { get; set; }

        public DateTime? EndReceivedDate { get; set; }

        public int PageSize { get; set; }
    }
}
