namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AccountSelfCreatedInviteLetterExtension
    {
        /// <summary>
        /// If the user is not found, the model carries only UserId and StartUrl, with no user or
        /// branding.
        /// </summary>
        public static Models.AccountSelfCreatedInviteLetter GetModel(int userId, string inviteUrl)
        {
            var model = new Models.AccountSelfCreatedInviteLetter { UserId = userId, StartUrl = inviteUrl };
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
            // Branding logo data takes precedence. Otherwise the TalleRexPolicy logo URL is used,
            // and LogoUrl stays unset if both are empty.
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
