/*
 * Serializable record of one message trace entry: ids, receipt time, sender and recipient,
 * subject, status, the two IP addresses and size. Every property carries PsObjectProperty with a
 * null argument, so none names a different source property.
 */
using System;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class ExchangeOnlineMessageTrace
    {
        [PsObjectProperty(null)]
        public string MessageTraceId { get; set; }

        [PsObjectProperty(null)]
        public string MessageId { get; set; }

        [PsObjectProperty(null)]
        public DateTime Received { get; set; }

        [PsObjectProperty(null)]
        public string SenderAddress { get; set; }

        [PsObjectProperty(null)]
        public string RecipientAddress { get; set; }

        [PsObjectProperty(null)]
        public string Subject { get; set; }

        [PsObjectProperty(null)]
        public string Status { get; set; }

        [PsObjectProperty(null)]
        public string FromIP { get; set; }

        [PsObjectProperty(null)]
        public string ToIP { get; set; }

        /// <summary>
        /// Size is a non-nullable int, so it reads 0 when unset.
        /// </summary>
        [PsObjectProperty(null)]
        public int Size { get; set; }
    }
}
