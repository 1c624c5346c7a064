using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.MicrosoftOnlineServices
{
    /// <summary>
    /// GetAzureUserRoles gathers a user's directory roles into one O365UserRoles value.
    /// </summary>
    public static class O365UserRolesExtensions
    {
        public static O365UserRoles Add(this O365UserRoles roles, O365UserRoles role)
        {
            return roles | role;
        }
    }
}
