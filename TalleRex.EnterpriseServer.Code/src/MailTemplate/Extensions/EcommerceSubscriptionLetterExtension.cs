/*
 * Builds the subscription mail model for one of a user's subscriptions, with its term taken from
 * the subscription's price name and its product shown as a caption. For an add-on it also names
 * the parent subscription. It returns null when the user is not found.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class EcommerceSubscriptionLetterExtension
    {
        public static EcommerceSubscriptionLetter GetModel(IEcommerceController ecommerceController, EcommerceDataProvider ecommerceDataProvider, int userId, int subscriptionId, Defer<IUserController> userController)
        {
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;

            var subscr = ecommerceDataProvider.GetEcSubscription(userId, subscriptionId);
            var productPrice = ecommerceDataProvider.GetProductPrice(subscr.PriceId);
            var isAddon = subscr.IsAddon();
            var model = new EcommerceSubscriptionLetter
            {
                User = user,
                UserId = userId,
                Term = productPrice.Name,
                IsAddon = isAddon
            };

            // For an add-on, Product is the parent subscription's caption and Addon is its own. A
            // missing ParentId becomes 0 through GetValueOrDefault.
            if (isAddon)
            {
                model.Product = ecommerceController.GetEcSubscriptionCaption(userId, subscr.ParentId.GetValueOrDefault());
                model.Addon = ecommerceController.GetEcSubscriptionCaption(userId, subscriptionId);
            }

            else

            {
                // A plain subscription uses its own caption as Product and leaves Addon unset.
                model.Product = ecommerceController.GetEcSubscriptionCaption(userId, subscriptionId);
            }

            return model;
        }
    }
}
