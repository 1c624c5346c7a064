/*
 * Serializable record of one event in a trace detail. It carries the same MessageTraceId and
 * MessageId fields as ExchangeOnlineMessageTrace. All seven properties are mapped with a null
 * attribute argument.
 */
using System;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class ExchangeOnlineMessageTraceDetail
    {
        /// <summary>
        /// Date is a non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        [PsObjectProperty(null)]
        public DateTime Date { get; set; }

        [PsObjectProperty(null)]
        public string MessageTraceId { get; set; }

        [PsObjectProperty(null)]
        public string MessageId { get; set; }

        [PsObjectProperty(null)]
        public string Event { get; set; }

        [PsObjectProperty(null)]
        public string Action { get; set; }

        [PsObjectProperty(null)]
        public string Detail { get; set; }

        [PsObjectProperty(null)]
        public string Data { get; set; }
    }
}
