using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Client of the enterprise server's open (no sign-in) esUsersOpen routes the portal calls: the public sign-up
    /// form's new account and the approval link of a self-created account.
    /// </summary>
    public class esUsersOpen : ServiceProxy
    {
        public int AddSelfCreatedUser(UserInfo user, bool sendLetter, string baseApproveUrl)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esUsersOpen/AddSelfCreatedUser"), new { user, sendLetter, baseApproveUrl }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public void InviteUser(string inviteKey)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsersOpen/InviteUser"), inviteKey));
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
