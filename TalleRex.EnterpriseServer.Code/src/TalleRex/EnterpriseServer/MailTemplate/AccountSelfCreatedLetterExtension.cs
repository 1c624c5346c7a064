namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AccountSelfCreatedLetterExtension
    {
        /// <summary>
        /// If the user is not found, only UserId and Email are set, and no branding lookup happens.
        /// </summary>
        public static Models.AccountSelfCreatedLetter GetModel(int userId, bool email)
        {
            var model = new Models.AccountSelfCreatedLetter { UserId = userId, Email = email };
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
            // empty, LogoUrl is left unset.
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
