/*
 * One message within an event: its text and the time it was published.
 */
using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class Message
    {
        public DateTime PublishedTime { get; set; }

        public string MessageText { get; set; }
    }
}
