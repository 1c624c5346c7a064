/*
 * One page of SignInLogModel entries plus the token naming the next page.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SignInLogsPage
    {
        public SignInLogModel[] Items { get; set; }
        public string NextPageToken { get; set; }
    }
}
