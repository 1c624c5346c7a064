/*
 * Serializable request for the detail of one trace, by trace id and recipient within a date
 * window.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class GetMessageTraceDetailRequest
    {
        public string MessageTraceId { get; set; }

        public string RecipientAddress { get; set; }

        /// <summary>
        /// Both dates are non-nullable, so unset ones are DateTime.MinValue.
        /// </summary>
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
