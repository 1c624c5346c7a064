/*
 * Builds the mail model for a change of subscription term, pairing the new price's name with the
 * name of the price looked up by oldPriceId. The product shown is the subscription's caption from
 * the controller. An unknown user yields null instead of a letter.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Users;


namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class EcommerceSubscriptionChangeLetterExtension
    {
        public static EcommerceSubscriptionChangeLetter GetModel(this EcommerceDataProvider ecommerceDataProvider, IEcommerceController ecommerceController, int userId,
            int subscriptionId, ProductPrice price, int oldPriceId, Defer<IUserController> userController)
        {
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;
            // A caption string, not a product entity, fills Product.
            var subscr = ecommerceController.GetEcSubscriptionCaption(userId, subscriptionId);

            var oldPrice = ecommerceDataProvider.GetProductPrice(oldPriceId);

            return new EcommerceSubscriptionChangeLetter
            {
                User = user,
                UserId = userId,
                Product = subscr,
                Term = price.Name,
                OldTerm = oldPrice.Name
            };
        }
    }
}
