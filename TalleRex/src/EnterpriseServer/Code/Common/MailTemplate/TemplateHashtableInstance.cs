/*
 * Gathers the mail template values for a user, and optionally an organization, on top of
 * TemplateHashtable. The public constructors all lead to the protected one, passing either null or
 * the given id as the nullable organization id. With a user, that constructor sets User, builds
 * ProviderTitle from the user's BrandingPolicy settings and picks a LogoUrl. With an organization
 * id, it may then override LogoUrl from the organization's general settings.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System;

namespace TalleRex.EnterpriseServer.Code.Common.MailTemplate
{
    public class TemplateHashtableInstance : TemplateHashtable
    {
        /// <summary>
        /// Only the base constructor runs, so User, ProviderTitle and LogoUrl keep whatever values
        /// the base gives them.
        /// </summary>
        public TemplateHashtableInstance(IUserController userController, IOrganizationController organizationController) : base(userController, organizationController)
        {
        }

        /// <summary>
        /// No organization is given, so orgId is null and the organization lookup is skipped.
        /// </summary>
        public TemplateHashtableInstance(UserInfo user, IUserController userController, IOrganizationController organizationController) 
            : this(user, null, userController, organizationController)
        {
        }

        /// <summary>
        /// The cast to int? selects the protected constructor rather than calling this one again.
        /// </summary>
        public TemplateHashtableInstance(UserInfo user, int orgId, IUserController userController, IOrganizationController organizationController)
            : this(user, (int?) orgId, userController, organizationController)
        {
        }

        /// <summary>
        /// Logo precedence, lowest to highest: the TalleRexPolicy LogoImageURL, then the
        /// BrandingPolicy LogotypeImageData, then the organization logo. With a null user, User and
        /// ProviderTitle stay unset and only the organization logo can apply.
        /// </summary>
        protected TemplateHashtableInstance(UserInfo user, int? orgId, IUserController userController, IOrganizationController organizationController) : base(
            userController, organizationController)
        {
            if (user != null)
            {
                User = user;
                var brandingPolicySettings = userController.GetUserSettings(user.UserId, "BrandingPolicy");
                ProviderTitle = ProviderTitleTemplateHashtable.FillProviderTitleTemplate(brandingPolicySettings);

                var fromSettings = brandingPolicySettings["LogotypeImageData"];
                // An empty string counts as no logo data. TalleRexPolicy settings are fetched only
                // in that case.
                if (!String.IsNullOrEmpty(fromSettings))
                {
                    LogoUrl = fromSettings;
                }
                else
                {
                    var brilalinSettings = userController.GetUserSettings(user.UserId, "TalleRexPolicy");
                    if (!String.IsNullOrEmpty(brilalinSettings["LogoImageURL"]))
                    {
                        LogoUrl = brilalinSettings["LogoImageURL"];
                    }
                }
            }

            if(orgId != null)
            {
                var settings = organizationController.GetOrganizationGeneralSettings((int)orgId);
                // If the settings are null or the URL is empty, the LogoUrl from the user branch
                // stays in place.
                if (!string.IsNullOrEmpty(settings?.OrganizationLogoUrl))
                {
                    LogoUrl = settings.OrganizationLogoUrl;
                }
            }
        }
    }
}
