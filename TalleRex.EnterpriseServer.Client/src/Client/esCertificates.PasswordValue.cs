using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The value read of the portal's certificate "show password" links: a View request.
    /// </summary>
    public partial class esCertificates : ServiceProxy
    {
        public string GetPasswordValueById(int id)
        {
            return GetPasswordValueById(id, PasswordRequestType.View);
        }
    }
}
