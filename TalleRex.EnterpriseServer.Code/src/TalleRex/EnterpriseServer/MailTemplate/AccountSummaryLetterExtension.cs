/*
 * Builds the model for an account summary letter from a user id. If the user exists, it gathers
 * that user's letter settings, owner account and packages, then walks each package to collect its
 * hosting plan, its add-ons and its context. Branding settings then supply the provider title and
 * a logo URL. With an unknown user, only the three input values are set.
 */
using System.Linq;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class AccountSummaryLetterExtension
	{
		public static Models.AccountSummaryLetter GetModel(int userId, bool signup, bool email)
		{
			var model = new Models.AccountSummaryLetter {UserId = userId, Signup = signup, Email = email};

			var user = UserController.GetUser(userId);
			if (user == null)
			{
				return model;
			}

			model.User = user;
			model.Settings = UserController.GetUserSettings(userId, "AccountSummaryLetter");
			model.Reseller = UserController.GetUser(user.OwnerId);
			model.Spaces = PackageController.GetMyPackages(userId);

			foreach (PackageInfo space in model.Spaces)
			{
				HostingPlanInfo plan = PackageController.GetHostingPlan(space.PlanId);
				// A plan shared by several packages is added once, matched on PlanId, and a
				// package whose plan lookup returns null adds none; add-ons below are added as
				// found, with no such check.
				if (plan != null && !model.Plans.Any(x => x.PlanId == plan.PlanId))
				{
					model.Plans.Add(plan);
				}
				foreach (PackageAddonInfo addon in ObjectUtils.CreateListFromDataSet<PackageAddonInfo>(PackageController.GetPackageAddons(space.PackageId)))
				{
					model.Addons.Add(addon);
				}
				PackageContext packageCntx = PackageController.GetPackageContext(space.PackageId);
				model.SpaceContexts.Add(packageCntx);

			}

			// Branding is read from the user's own settings, not the owner's.
			var settings1 = UserController.GetUserSettings(user.UserId, "BrandingPolicy");

			model.ProviderTitle = Common.MailTemplate.ProviderTitleTemplateHashtable.FillProviderTitleTemplate(settings1);
			var logo = settings1["LogotypeImageData"];
			// An uploaded logotype takes precedence; the TalleRexPolicy logo URL is the fallback,
			// and with neither, LogoUrl stays unset.
			if (!string.IsNullOrEmpty(logo))
				model.LogoUrl = logo;
			else
			{
				var settings2 = UserController.GetUserSettings(user.UserId, "TalleRexPolicy");
				if (!string.IsNullOrEmpty(settings2["LogoImageURL"]))
					model.LogoUrl = settings2["LogoImageURL"];
			}

			return model;
		}
	}
}
