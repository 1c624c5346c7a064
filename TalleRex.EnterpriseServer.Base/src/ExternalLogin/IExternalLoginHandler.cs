/*
 * External sign-in handler: GetResponse builds a response from the context, destination, login
 * type and arguments, and Callback takes such a response.
 */
using TalleRex.Providers.Base.Common;
using System.Security.Principal;

namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
    public interface IExternalLoginHandler
    {
        IExternalLoginResponse GetResponse(IExternalLoginContext context, ExternalLoginDest dest, Users.ExternalLoginType type, KeyValue[] args);

        void Callback(IExternalLoginContext context, ExternalLoginDest dest, Users.ExternalLoginType type, IExternalLoginResponse response);
    }
}
