/*
 * A Hashtable of template values whose typed properties map to the fixed keys "logoUrl", "user"
 * and "providerTitle". The constructors fill these from a user's branding-policy settings and,
 * when given, an organization's logo setting. The controllers-only constructor leaves the table
 * empty for AddProviderTitle and AddLogoUrl to fill later. Both Add methods use the controllers
 * stored in fields.
 */
using System.Collections;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate
{
    public class TemplateHashtable : Hashtable
    {
        private readonly IOrganizationController _organizationController;
        private readonly IUserController _userController;

        /// <summary>
        /// Nothing is loaded here; the keys stay absent until set or added.
        /// </summary>
        public TemplateHashtable(IUserController userController, IOrganizationController organizationController)
        {
            _userController = userController;
            _organizationController = organizationController;
        }

        /// <summary>
        /// user must not be null, because user.UserId is read before the chained constructor runs.
        /// </summary>
        public TemplateHashtable(UserInfo user, IUserController userController, IOrganizationController organizationController)
            : this(user.UserId, user, null, userController, organizationController)
        {
            // The private constructor does not store the controllers, so each chaining constructor
            // assigns them afterwards; without this, the Add methods would fail on null fields.
            _userController = userController;
            _organizationController = organizationController;
        }

        /// <summary>
        /// Branding settings are read for userId, not user.UserId, so the two may differ. A null
        /// user is allowed and then loads nothing.
        /// </summary>
        public TemplateHashtable(int userId, UserInfo user, IUserController userController, IOrganizationController organizationController)
            : this(userId, user, null, userController, organizationController)
        {
            _userController = userController;
            _organizationController = organizationController;
        }

        /// <summary>
        /// The organization logo, when non-empty, replaces any user logo.
        /// </summary>
        public TemplateHashtable(UserInfo user, int orgId, IUserController userController, IOrganizationController organizationController)
            : this(user.UserId, user, orgId, userController, organizationController)
        {
            _userController = userController;
            _organizationController = organizationController;
        }

        /// <summary>
        /// With a null user nothing is loaded from the user, but an organization logo can still be
        /// set. The logo priority is: organization logo, then branding-policy image data, then the
        /// "TalleRexPolicy" logo URL; later steps overwrite earlier ones.
        /// </summary>
        TemplateHashtable(int userId, UserInfo user, int? orgId, IUserController userController, IOrganizationController organizationController)
        {
            if (user != null)
            {
                User = user;
                var _userSettings = userController.GetUserSettings(userId, UserSettings.BRANDING_POLICY);
                ProviderTitle = ProviderTitleTemplateHashtable.FillProviderTitleTemplate(_userSettings);

                var url = _userSettings[UserSettings.BRANDING_POLICY_LOGO_IMAGEDATA];
                if (!string.IsNullOrEmpty(url))
                    LogoUrl = url;
                else
                {
                    _userSettings = userController.GetUserSettings(userId, "TalleRexPolicy");
                    if (!string.IsNullOrEmpty(_userSettings["LogoImageURL"]))
                        LogoUrl = _userSettings["LogoImageURL"];
                }
            }

            if (orgId != null)
            {
                var orgSettings = organizationController.GetOrganizationGeneralSettings(orgId.Value);
                if (!string.IsNullOrEmpty(orgSettings?.OrganizationLogoUrl))
                    LogoUrl = orgSettings.OrganizationLogoUrl;
            }
        }

        public string LogoUrl
        {
            // A missing key yields null through the Hashtable indexer, and ToString turns any
            // stored object into text.
            get { return this["logoUrl"]?.ToString(); }
            set { this["logoUrl"] = value; }
        }

        public UserInfo User
        {
            // The cast returns null for a missing key and throws InvalidCastException if the key
            // holds something other than a UserInfo.
            get { return (UserInfo)this["user"]; }
            set { this["user"] = value; }
        }

        public string ProviderTitle
        {
            get { return (string)this["providerTitle"]; }
            set { this["providerTitle"] = value; }
        }

        /// <summary>
        /// Overwrites any existing provider title; it needs a constructor that stored the user
        /// controller.
        /// </summary>
        public void AddProviderTitle(int userId)
        {
            var userSettings = _userController.GetUserSettings(userId, UserSettings.BRANDING_POLICY);
            this["providerTitle"] = ProviderTitleTemplateHashtable.FillProviderTitleTemplate(userSettings);
        }

        /// <summary>
        /// Applies the same order as the constructor, with the organization logo set last. When no
        /// source yields a value, an existing logoUrl entry is left as is rather than cleared.
        /// </summary>
        public void AddLogoUrl(int userId, int? orgId = null)
        {
            var userSettings = _userController.GetUserSettings(userId, UserSettings.BRANDING_POLICY);
            var url = userSettings[UserSettings.BRANDING_POLICY_LOGO_IMAGEDATA];
            if (!string.IsNullOrEmpty(url))
                this["logoUrl"] = url;
            else
            {
                userSettings = _userController.GetUserSettings(userId, "TalleRexPolicy");
                if (!string.IsNullOrEmpty(userSettings["LogoImageURL"]))
                    this["logoUrl"] = userSettings["LogoImageURL"];
            }

            if (orgId != null)
            {
                var orgSettings = _organizationController.GetOrganizationGeneralSettings(orgId.Value);
                if (!string.IsNullOrEmpty(orgSettings?.OrganizationLogoUrl))
                    this["logoUrl"] = orgSettings.OrganizationLogoUrl;
            }
        }
    }
}
