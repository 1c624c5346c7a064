/*
 * Holds tenant user settings: app registration and non-admin restriction flags, the LinkedIn
 * integration mode with its selected group, and B2B policy flags, invite permissions and targeted
 * domains.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class UserSettingsModel
    {
        /// <summary>
        /// Creates an empty LinkedInSelectedGroup and an empty domain list so neither starts null.
        /// </summary>
        public UserSettingsModel()
        {
            this.LinkedInSelectedGroup = new UserAdInfoModel();
            this.B2BPolicyTargetedDomains = new List<string>();
        }

        public bool UsersCanRegisterApps { get; set; }

        public bool RestrictNonAdminUsers { get; set; }

        public UserSettingsEnableLinkedInAppFamilyEnum EnableLinkedInAppFamily { get; set; }

        public UserAdInfoModel LinkedInSelectedGroup { get; set; }

        public bool B2BPolicyIsAllowList { get; set; }

        public bool B2BPolicyHasListEntries { get; set; }

        public List<string> B2BPolicyTargetedDomains { get; set; }

        public bool B2BPolicyOtpEnabled { get; set; }
        public bool B2BPropertiesAdminsAndUsersCanInvite { get; set; }
        public bool B2BPropertiesMembersCanInvite { get; set; }
        public bool B2BPropertiesGuestsCanInvite { get; set; }
    }
}
