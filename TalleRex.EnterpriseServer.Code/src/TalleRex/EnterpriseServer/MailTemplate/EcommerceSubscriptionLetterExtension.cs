/*
 * Builds the mail model for a subscription notice. It loads the user, the subscription and that
 * subscription's price, then picks the product captions. If no user is found, it returns null
 * before any subscription lookup.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class EcommerceSubscriptionLetterExtension
    {
        public static EcommerceSubscriptionLetter GetModel(int userId, int subscriptionId)
        {
            var user = UserController.GetUser(userId);

            if (user == null)
            {
                return null;
            }

            var subscription = Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, subscriptionId);
            var productPrice = Singleton<EcommerceDataProvider>.Inst.GetProductPrice(subscription.PriceId);

            // The addon check controls the captions. For an addon, Product names the parent
            // subscription and Addon names this subscription; otherwise only Product is set, from
            // this subscription.
            var isAddon = subscription.IsAddon();

            var model = new EcommerceSubscriptionLetter
            {
                User = user,
                UserId = userId,
                Term = productPrice.Name,
                IsAddon = isAddon
            };

            if (isAddon)
            {
                // A null ParentId becomes 0 through GetValueOrDefault, so the caption is then
                // requested for subscription id 0.
                model.Product = Singleton<EcommerceController>.Inst.GetEcSubscriptionCaption(userId, subscription.ParentId.GetValueOrDefault());
                model.Addon = Singleton<EcommerceController>.Inst.GetEcSubscriptionCaption(userId, subscriptionId);
            }
            else
            {
                model.Product = Singleton<EcommerceController>.Inst.GetEcSubscriptionCaption(userId, subscriptionId);
            }

            return model;
        }
    }
}
