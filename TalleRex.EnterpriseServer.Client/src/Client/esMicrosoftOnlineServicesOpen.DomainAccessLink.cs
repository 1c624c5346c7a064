using System;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The domain access link the portal's DomainExpiration page presses (its token as the id): the page it answers,
    /// as bytes.
    /// </summary>
    public partial class esMicrosoftOnlineServicesOpen
    {
        public byte[] PressDomainAccessTokenLink(Guid id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/PressDomainAccessTokenLink"), new { id }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
