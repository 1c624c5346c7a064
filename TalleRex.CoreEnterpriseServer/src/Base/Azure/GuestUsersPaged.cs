/*
 * One page of guest users together with a RecordsCount figure for paging.
 */
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class GuestUsersPaged
    {
        public int RecordsCount { get; set; }
        public GuestUser[] GuestUsersPage { get; set; }
    }
}
