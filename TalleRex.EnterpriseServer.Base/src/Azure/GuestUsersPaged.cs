using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// RecordsCount is the total across all pages, not the length of GuestUsersPage.
    /// </summary>
    public class GuestUsersPaged
    {
        public int RecordsCount { get; set; }
        public GuestUser[] GuestUsersPage { get; set; }
    }
}
