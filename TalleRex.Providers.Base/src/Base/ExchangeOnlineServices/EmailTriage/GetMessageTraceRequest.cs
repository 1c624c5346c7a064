/*
 * Serializable message-trace search request: a date window plus sender, recipient, message id,
 * trace id, source IP and status filters.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class GetMessageTraceRequest
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string[] SenderAddresses { get; set; }

        public string[] RecipientAddresses { get; set; }

        public string MessageId { get; set; }

        public string MessageTraceId { get; set; }

        public string FromIp { get; set; }

        public string[] Status { get; set; }

        /// <summary>
        /// ResultSize is a plain int and reads 0 when not set, just as the dates read
        /// DateTime.MinValue.
        /// </summary>
        public int ResultSize { get; set; }
    }
}
