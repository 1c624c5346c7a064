/*
 * An Event subtype with a link, category, action type and urgency level, plus an optional
 * action-required-by date.
 */
using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class MessageCenterMessage : Event
    {
        public string ExternalLink { get; set; }

        /// <summary>
        /// Nullable; null means no such date is set.
        /// </summary>
        public DateTime? ActionRequiredByDate { get; set; }

        public string Category { get; set; }

        public string ActionType { get; set; }

        public string UrgencyLevel { get; set; }
    }
}
