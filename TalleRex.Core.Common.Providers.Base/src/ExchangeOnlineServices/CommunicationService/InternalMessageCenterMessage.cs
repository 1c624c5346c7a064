/*
 * Adds no members; it exists as a distinct MessageCenterMessage subtype that can be picked out by
 * type.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class InternalMessageCenterMessage : MessageCenterMessage
    {
    }
}
