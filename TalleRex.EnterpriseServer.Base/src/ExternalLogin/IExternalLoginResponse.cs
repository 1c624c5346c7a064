/*
 * The identity an external login yields and the URL to redirect to.
 */
namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
    public interface IExternalLoginResponse
    {
        string Identity { get; set; }

        string RedirectUrl { get; set; }
    }
}
