namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AccountSelfCreatedRejectionLetterExtension
    {
        /// <summary>
        /// If the user is not found, only UserId, Email and Reason are set; there is no user, title
        /// or logo.
        /// </summary>
        public static Models.AccountSelfCreatedRejectionLetter GetModel(int userId, bool email, string reason)
        {
            var model = new Models.AccountSelfCreatedRejectionLetter { UserId = userId, Email = email, Reason = reason };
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
            // Branding logo data is preferred, then the TalleRexPolicy logo URL. When both are
            // empty, LogoUrl keeps its default.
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
