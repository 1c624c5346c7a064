/*
 * Builds the mail model for a subscription term change. It reads the subscription caption and the
 * old price by id, then pairs the new price's name with the old one's. If no user is found, it
 * returns null without doing either lookup.
 */
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class EcommerceSubscriptionChangeLetterExtension
    {
        public static EcommerceSubscriptionChangeLetter GetModel(int userId, int subscriptionId, ProductPrice price, int oldPriceId)
        {
            var user = UserController.GetUser(userId);

            // Callers must handle a null model, since an unknown userId stops here.
            if (user == null)
            {
                return null;
            }

            string product = Singleton<EcommerceController>.Inst.GetEcSubscriptionCaption(userId, subscriptionId);
            // Term comes from the price passed in, while OldTerm is read by oldPriceId.
            ProductPrice oldPrice = Singleton<EcommerceDataProvider>.Inst.GetProductPrice(oldPriceId);

            return new EcommerceSubscriptionChangeLetter
            {
                User = user,
                UserId = userId,
                Product = product,
                Term = price.Name,
                OldTerm = oldPrice.Name
            };
        }
    }
}
