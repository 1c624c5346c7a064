using System;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The domain access link the portal's DomainExpiration page presses (036's PressDomainAccessTokenLink/{id}):
    /// the page it answers, as bytes. No controller of 023 serves it: it answers as the server answers.
    /// </summary>
    public partial class esMicrosoftOnlineServicesOpen
    {
        public byte[] PressDomainAccessTokenLink(Guid id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServicesOpen/PressDomainAccessTokenLink/" + id), new { }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
