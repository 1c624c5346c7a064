namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Thin projection of a managed device's primary user, as listed by
    /// https://learn.microsoft.com/en-us/graph/api/intune-devices-manageddevice-list-users
    /// </summary>
    public class ManagedDevicePrimaryUser
    {
        /// <summary>
        /// Identifies the primary user by object id. The UPN is a separate field.
        /// </summary>
        public string UserId { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
