/*
 * Pairs an application id with its secret as plain strings.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class TenantAppCredentials
    {
        public string AppId { get; set; }
        public string AppSecret { get; set; }
    }
}
