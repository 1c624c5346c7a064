/*
 * Builds the mail model for an account summary. After the user is found, it loads the user's
 * letter settings and owner account, then walks every package the package controller lists for the
 * user to collect distinct hosting plans, all addons and one context per package. It finishes by
 * adding the branding title and logo. A missing user returns the model with just the id and the
 * two flags.
 */
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Packages;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AccountSummaryLetterExtension
    {
        public static AccountSummaryLetter GetModel(int userId, bool signup, bool email, Defer<IUserController> userController, IPackageController packageController)
        {
            AccountSummaryLetter letter = new AccountSummaryLetter()
            {
                UserId = userId,
                Signup = signup,
                Email = email,
            };

            // load account

            var user = userController.Value.GetUser(userId);
            if (user == null)
                return letter;
            letter.User = user;
            letter.Settings = userController.Value.GetUserSettings(userId, "AccountSummaryLetter");
            // Reseller is the user's owner, looked up by OwnerId and stored as returned.
            letter.Reseller = userController.Value.GetUser(user.OwnerId);

            // load plan
            letter.Spaces = packageController.GetMyPackages(userId);
            foreach (var space in letter.Spaces)
            {
                var plan = packageController.GetHostingPlan(space.PlanId);
                if (plan != null)
                {
                    // Plans are deduplicated by PlanId with a linear scan, so two packages on plan
                    // 5 add one entry.
                    if (!letter.Plans.Any(x => x.PlanId == plan.PlanId))
                        letter.Plans.Add(plan);
                }

                // Addons are appended without deduplication, one entry per addon row of each
                // package.
                foreach (var addon in Common.ObjectUtils.CreateListFromDataSet<PackageAddonInfo>(packageController.GetPackageAddons(space.PackageId)))
                {
                    letter.Addons.Add(addon);
                }

                var packageContext = packageController.GetPackageContext(space.PackageId, false);
                // One context is added per package, so SpaceContexts lines up with Spaces by
                // index.
                letter.SpaceContexts.Add(packageContext);
            }

            #region Branding

            // Inline branding image data takes priority; the "TalleRexPolicy" logo URL is read
            // only when it is empty.
            var userSetting = userController.Value.GetUserSettings(user.UserId, UserSettings.BRANDING_POLICY);
            letter.ProviderTitle = ProviderTitleTemplateHashtable.FillProviderTitleTemplate(userSetting);

            var url = userSetting[UserSettings.BRANDING_POLICY_LOGO_IMAGEDATA];
            if (!string.IsNullOrEmpty(url))
                letter.LogoUrl = url;
            else
            {
                userSetting = userController.Value.GetUserSettings(user.UserId, "TalleRexPolicy");
                if (!string.IsNullOrEmpty(userSetting["LogoImageURL"]))
                    letter.LogoUrl = userSetting["LogoImageURL"];
            }

            #endregion

            return letter;
        }
    }
}
