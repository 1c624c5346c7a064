/*
 * Extends the Chargify Component with catalog fields (family, category, plan, image, cost, a
 * subscription flag and a product); GetBase copies only the base type's properties into a new
 * Component.
 */
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    public class BrilalinComponent : TalleRex.Providers.Chargify.Entities.Component
    {
        public int FamilyId { get; set; }

        public int? CategoryId { get; set; }

        public int PlanId { get; set; }

        public int? ImageId { get; set; }

        public string ImageUrl { get; set; }

        public decimal? Cost { get; set; }

        public bool CreateSubscription { get; set; }

        public Component GetBase() => BrilalinEntityHelper.GetBase<BrilalinComponent, Component>(this);

        public BrilalinProduct Product { get; set; }
    }
}
