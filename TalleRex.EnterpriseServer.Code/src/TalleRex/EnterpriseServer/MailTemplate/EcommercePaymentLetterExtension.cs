/*
 * Builds a payment letter model for a user's subscription: it resolves the subscription's price
 * and product, decides whether it covers a package or a package add-on, and fills in the product,
 * package name, comment, suspension text and amount.
 */
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class EcommercePaymentLetterExtension
	{
		public static Models.EcommercePaymentLetter GetModel(int userId, int subscriptionId, string suspended, string comment, decimal amount, int? transactionId)
		{
            var user = UserController.GetUser(userId);
            // An unknown user gives null, while an unknown subscription below gives an empty model
            // with no user set, so callers see two different results.
            if (user == null)
            {
                return null;
            }

		    var subscription = Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, subscriptionId);
		    if (subscription == null)
		    {
                return new EcommercePaymentLetter();
		    }
		    var price = Singleton<EcommerceDataProvider>.Inst.GetProductPrice(subscription.PriceId);
			var product = Singleton<EcommerceDataProvider>.Inst.GetProduct(price.PlanId);
			// A subscription with a PackageAddonId counts as an add-on and takes its name from the
			// add-on's PlanName; any other subscription takes the package's PackageName and needs
			// PackageId to have a value.
			var isAddon = subscription.PackageAddonId != null;

			var invoices = Singleton<EcommerceDataProvider>.Inst.GetPaymentInvoices(userId, subscriptionId, transactionId).ToArray();

			return new Models.EcommercePaymentLetter
			{
                User = user,
                UserId = userId,
                Product = product.Name,
				Comment = comment,
                PackageType = isAddon ? "Package Add-on" : "Package",
                PackageName = isAddon ? PackageController.GetPackageAddon(subscription.PackageAddonId.Value).PlanName : PackageController.GetPackage(subscription.PackageId.Value).PackageName,
                Suspended = suspended,
				Amount = amount
			};
		}
	}
}
