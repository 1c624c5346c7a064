/*
 * Common state for event info: a LastCookie string, the info type and a change flag, plus two
 * internal timestamps that are visible only inside this assembly.
 */
using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class EventInfoBase
    {
        public string LastCookie { get; set; }

        public EventInfoType EventInfoType { get; set; }

        public bool ServiceInfoChanged { get; set; }

        internal DateTime LastRefreshTime { get; set; }

        internal DateTime ServiceInfoLastChangedTime { get; set; }
    }
}
