/*
 * Copies entity data by reflection between Chargify entity types and the derived types that extend
 * them, matching public properties by name. GetBase builds a new base object from a derived one.
 * GetFromBase fills a new or given derived object from a base one. The Subscription overload saves
 * a target's ids and extra fields before that copy and restores them after.
 */
using System.Web;
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    public static class BrilalinEntityHelper
    {
        public static Tbase GetBase<T, Tbase>(this T entity) where T : Tbase
            where Tbase : new() {
            var result = new Tbase();

            foreach (var prop in typeof(Tbase).GetProperties()) {
                prop.SetValue(result, typeof(T).GetProperty(prop.Name).GetValue(entity));
            }
            return result;
        }

        public static T GetFromBase<Tbase, T>(this Tbase entity, T result = null) 
            where T : class, Tbase, new() {
            // When a target is passed it is filled in place, so its properties outside Tbase keep
            // their values.
            result = result ?? new T();
            foreach (var prop in typeof(Tbase).GetProperties()) {
                typeof(T).GetProperty(prop.Name).SetValue(result, prop.GetValue(entity));
            }
            return result;
        }
        
        /// <summary>
        /// Overlays a Subscription onto an existing BrilalinSubscription without losing the IDs and
        /// extra fields already set on it.
        /// </summary>
        public static BrilalinSubscription GetFromBase(this Subscription entity, BrilalinSubscription  result = null) {
             
            // The snapshot must be taken before the copy, which overwrites every Subscription
            // property on result.
            var param = result == null ? null: new {
                result.payment_profile_id,
                result.customer_id,
                result.product_id,
                result.components,
                result.CancelAction,
                result.ParentId,
                result.BrilalinComponents
            };


            result = GetFromBase<Subscription, BrilalinSubscription>(entity, result);

            if (param != null) {
                // Zero ids coming from the entity count as unset: an incoming customer_id of 0
                // over an earlier 42 keeps 42, while a nonzero one replaces it.
                if (result.customer_id == 0)
                    result.customer_id = param.customer_id;
                if (result.product_id == 0)
                    result.product_id = param.product_id;
                if (result.payment_profile_id == 0)
                    result.payment_profile_id = param.payment_profile_id;
                // A null incoming components array keeps the earlier one.
                result.components = result.components ?? param.components;
                result.CancelAction = param.CancelAction;
                result.ParentId = param.ParentId;
                result.BrilalinComponents = param.BrilalinComponents;
            }
            return result;
        }
    }
}
