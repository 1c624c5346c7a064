/*
 * Gathers what a payment notification mail needs for one subscription: the user, the product name,
 * whether the item is a package or an add-on, and its name. It adds the caller's comment,
 * suspension text and amount as given. A missing user yields null, while a missing subscription
 * yields an empty letter, so callers get two distinct outcomes.
 */
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class EcommercePaymentLetterExtension
    {

        public static EcommercePaymentLetter GetModel(this EcommerceDataProvider ecommerceDataProvider,  int userId, int subscriptionId, string suspended, string comment, decimal amount, int? transactionId,
            Defer<IUserController> userController, Defer<IPackageController> packageController)
        {
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;

            var subscr = ecommerceDataProvider.GetEcSubscription(userId, subscriptionId);
            if (subscr == null)
                return new EcommercePaymentLetter();

            // The product is reached through the subscription's price, whose PlanId identifies it.
            var productPrice = ecommerceDataProvider.GetProductPrice(subscr.PriceId);
            var product = ecommerceDataProvider.GetProduct(productPrice.PlanId);

            // A subscription with no PackageAddonId counts as a plain package, and its name then
            // comes from PackageId, which must be set in that case. Otherwise the add-on's plan
            // name is used.
            var packageType = !subscr.PackageAddonId.HasValue ? "Package" : "Package Add-on";

            var packageName = !subscr.PackageAddonId.HasValue ? packageController.Value.GetPackage(subscr.PackageId.Value).PackageName : packageController.Value.GetPackageAddon(subscr.PackageAddonId.Value).PlanName;

            var invoicesArray = ecommerceDataProvider.GetPaymentInvoices(userId, subscriptionId, transactionId).ToArray();

            return new EcommercePaymentLetter
            {
                User = user,
                UserId = userId,
                Product = product.Name,
                Comment = comment,
                PackageType = packageType,
                PackageName = packageName,
                Suspended = suspended,
                Amount = amount
            };
        }
    }
}
