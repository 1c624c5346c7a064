namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AccountSelfCreatedApproveLetterExtension
    {
        /// <summary>
        /// If the user is not found, only the URL fields and UserId are set.
        /// </summary>
        public static Models.AccountSelfCreatedApproveLetter GetModel(int userId, string baseApproveUrl, string approveFromLetterUrl)
        {
            var model = new Models.AccountSelfCreatedApproveLetter
            {
                UserId = userId,
                ApproveUrl = string.Format("{0}{1}", baseApproveUrl, userId),
                ApproveFromLetterUrl = approveFromLetterUrl
            };
            var user = UserController.GetUser(userId);
            if (user == null)
                return model;
            model.User = user;

            // get provider settings
            var brandingPolicy = UserController.GetUserSettings(user.UserId, "BrandingPolicy");

            // check if provider title
            model.ProviderTitle = Common.MailTemplate.ProviderTitleTemplateHashtable.FillProviderTitleTemplate(brandingPolicy);

            // check if provider logo
            var brandLogoImageData = brandingPolicy["LogotypeImageData"];
            // Branding logo data wins. It falls back to the TalleRexPolicy LogoImageURL, and both
            // empty leaves LogoUrl unset.
            if (!string.IsNullOrEmpty(brandLogoImageData))
            {
                model.LogoUrl = brandLogoImageData;
            }
            else
            {
                // try back to brilalin logo
                var TalleRexPolicy = UserController.GetUserSettings(user.UserId, "TalleRexPolicy");
                var TalleRexDefaultBrandLogoURL = TalleRexPolicy["LogoImageURL"];
                if (!string.IsNullOrEmpty(TalleRexDefaultBrandLogoURL))
                    model.LogoUrl = TalleRexDefaultBrandLogoURL;
            }

            return model;
        }
    }
}
