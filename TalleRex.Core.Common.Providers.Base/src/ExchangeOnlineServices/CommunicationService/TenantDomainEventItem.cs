/*
 * Splits one domain's mixed Event array into a typed array for each event kind, each built by
 * FilterEvents from the same input.
 */
using TalleRex.Core.Common.Attributes;
using System.Linq;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class TenantDomainEventItem
    {
        public TenantDomainEventItem()
        {
        }

        public TenantDomainEventItem(string key, Event[] value)
        {
            DomainName = key;
            Incidents = FilterEvents<Incident>(value);
            MessageCenterMessagees = FilterEvents<MessageCenterMessage>(value);
            // The 'is' test matches subclasses, so every InternalMessageCenterMessage is also
            // counted in MessageCenterMessagees and appears in both arrays.
            InternalMessageCenterMessages = FilterEvents<InternalMessageCenterMessage>(value);
            PlannedMaintenances = FilterEvents<PlannedMaintenance>(value);
        }

        /// <summary>
        /// Returns the elements assignable to T in their original order. A null array gives an
        /// empty array rather than null, so all four arrays are non-null after the keyed
        /// constructor runs.
        /// </summary>
        private static T[] FilterEvents<T>(Event[] value)
        {
            if (value == null)
            {
                return new T[] { };
            }
            // Null elements fail the 'is' test, so they are dropped.
            return value.
                Where(e => e is T).
                Cast<T>().
                ToArray();
        }

        public string DomainName { get; set; }

        public Incident[] Incidents { get; set; }

        public MessageCenterMessage[] MessageCenterMessagees { get; set; }

        public InternalMessageCenterMessage[] InternalMessageCenterMessages { get; set; }

        public PlannedMaintenance[] PlannedMaintenances { get; set; }
    }
}
