/*
 * Extends SubscribtionComponent with an integer id and an optional ProductId.
 */
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    public class BrilalinSubscribtionComponent : SubscribtionComponent
    {
        public int id { get; set; }
        public int? ProductId { get; set; }
    }
}
