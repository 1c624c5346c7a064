/*
 * Contract for signing in to the WebDAV portal: its own Login and external login, plus password
 * restore and policy calls whose parameters match IAuthController's.
 * GetPasswordPolicyForAuthenticatedUser alone takes an item id instead of username, recaptcha and
 * ip, and returns the policy without an AuthResultBase wrapper.
 */
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    public interface IWebDavAuthController
    {
        /// <summary>
        /// Unlike IAuthController.ExternalLogin, this takes no destination argument.
        /// </summary>
        ExternalAuthResult ExternalLogin(ExternalLoginType type, KeyValue[] args);

        AuthResultBase<UserPasswordPolicy> GetPasswordPolicy(
            string username,
            string code,
            string recaptcha,
            string ip);

		UserPasswordPolicy GetPasswordPolicyForAuthenticatedUser(int itemId);

		AuthResultBase<UserPasswordRestoreTypeAddress[]> GetPasswordRestoreTypes(string username, string recaptcha, string ip);

        WebDavAuthResult Login(WebDavAuthLogin data);

        AuthResultBase<ReissueRestoreCodeResult> ReissuePasswordRestoreCode(
            string username,
            string code,
            string recaptcha,
            string ip);

        AuthResultBase<RestorePasswordResultCode> RestorePassword(
            string username,
            string code,
            string password,
            string recaptcha,
            string ip);

        AuthResultBase<bool> SendPasswordRestoreCode(
            string username,
            UserPasswordRestoreType type,
            string recaptcha,
            string ip);

        /// <summary>
        /// Builds a script string from the signed-in user's WebDavLoginUserInfo.
        /// </summary>
        string GenerateChatBeaconIntegrationScriptWebDavPortal(WebDavLoginUserInfo userInfo);
    }
}
