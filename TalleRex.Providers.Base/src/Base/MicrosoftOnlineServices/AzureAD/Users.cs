/*
 * Plain data classes with no logic: a user list paired with a delta link, plus small records for
 * user identity, enabled status and authentication methods.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Users starts empty. DeltaLink is null unless the response supplies one.
    /// </summary>
    public class UsersResponse
    {
        public UsersResponse()
        {
            this.Users = new List<User>();
        }

        /// <summary>
        /// The public setter can replace the constructor's empty list, including with null.
        /// </summary>
        public List<User> Users { get; set; }
        public string DeltaLink { get; set; }
    }

    public class UserAccountEnabled
    {
        public string Id { get; set; }
        public string UserPrincipalName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Defaults to false, so an unset instance reads as not enabled.
        /// </summary>
        public bool AccountEnabled { get; set; }
    }

    public class UserAdInfoModel
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string UserPrincipalName { get; set; }
    }

    public class UserAuthenticationMethod
    {
        public string Id { get; set; }

        public string ODataType { get; set; }
    }
}
