/*
 * Plain record of a user's display and login names, with flags for site admin and group.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public class SpoUser
    {
        public string DisplayName { get; set; }

        public string LoginName { get; set; }

        public bool IsSiteAdmin { get; set; }

        public bool IsGroup { get; set; }
    }
}
